/*
 * Tracks an area unlock. SetUserUnlockArea fills every field and keeps baseTime as a string
 * through Parse, and ExpiryTime adds the remaining seconds back onto the parsed base time.
 */
using System;

namespace Selririx.Moefan.Models.Entities
{
	public class UserUnlockArea : global::Selririx.Moefan.Models.Entities.BaseEntity
	{
		public long areaId;
		
		public long unlockRemainingSeconds;
		
		public bool permanentUnlock;
		
		public string baseTime;
		
		public UserUnlockArea()
		{
		}
		
		public void SetUserUnlockArea(long areaId, long unlockRemainingSeconds, bool permanentUnlock, DateTime baseTime)
		{
			this.areaId = areaId;
			this.unlockRemainingSeconds = unlockRemainingSeconds;
			this.permanentUnlock = permanentUnlock;
			this.baseTime = Parse(baseTime);
		}
		
		public DateTime ExpiryTime()
		{
			// Example: a base time plus 90 remaining seconds gives a time 1 minute 30 seconds
			// later.
			return this.GetBaseTime().AddSeconds((double)this.unlockRemainingSeconds);
		}
		
		public DateTime GetBaseTime()
		{
			return Parse(this.baseTime);
		}
	}
}
