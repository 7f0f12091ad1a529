/*
 * One cooking space whose finish time is its base time plus the remaining seconds; the base time
 * is kept as text and converted both ways through the base class's Parse.
 */
using System;

using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
    public class UserKitchenSpace : BaseEntity
    {
        public long id;
        public int spaceNumber;
        public long cookingRecipeId;
        public long cookingEndRemainingSeconds;
        public string baseTime;

        public void SetBaseTime(DateTime baseTime)
        {
            this.baseTime = Parse(baseTime);
        }

        public DateTime ExpiryTime()
        {
            var retval = GetBaseTime().AddSeconds(cookingEndRemainingSeconds);
            return retval;
        }

        public DateTime GetBaseTime()
        {
            return Parse(baseTime);
        }

        public TimeSpan GetDiffTime(DateTime now)
        {
            TimeSpan diffTime = ExpiryTime() - now;
            return diffTime;
        }

        public string GetRemainingTimeString(DateTime now)
        {
            TimeSpan diffTime = GetDiffTime(now);

            // Finished or exactly due spaces show an empty string rather than zeros.
            if (diffTime.TotalSeconds <= 0)
            {
                return string.Empty;
            }

            // Hours come from TotalHours, so they pass 24: 1 day 2 h 3 min 4 s shows as 26：03：04,
            // with full-width colons.
            return "{0:d2}：{1:d2}：{2:d2}".Formats((int)Math.Floor(diffTime.TotalHours), diffTime.Minutes, diffTime.Seconds);
        }
    }
}
