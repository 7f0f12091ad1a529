/*
 * Keeps saved team organizations, one per area and level pair, each stamped with a save time in
 * milliseconds. A lookup by area and level falls back to the most recently saved organization when
 * nothing matches, and saving replaces the entry for its area and level.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using UniLinq;
using System;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
	
	public class TeamOrgnaizationDao : DaoListBase<TeamOrganization>
	{
		public TeamOrgnaizationDao() : base("TeamOrganization.dat"){}

		public Option<TeamOrganization> FindByAreaIdAndLevel(long areaId, int level)
		{
			var sameArea = SelectAll().Filter(l => l.areaId == areaId && l.level == level);
			var teamOrganization = sameArea.FirstOption();
			
			if (teamOrganization.IsDefined())
			{
				return teamOrganization;
			}
			// With no match, the newest save from any area is returned, so an area never saved
			// still gets the last used team.
			return FindLatest();
		}

		public Option<TeamOrganization> FindLatest()
		{
			var sameArea = SelectAll().OrderByDescending(a => a.saveTime).ToList();
			return sameArea.FirstOption();
		}

		public void Save(long areaId, int level, List<TeamOrganizationDetail> details)
		{
			List<TeamOrganization> list = SelectAll();
			// Local clock ticks divided by ticks per millisecond give milliseconds counted from
			// DateTime's minimum value; for example, 10,000 ticks make 1 ms.
			long saveTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
			
			var teamOrgnization = new TeamOrganization();
			teamOrgnization.areaId = areaId;
			teamOrgnization.level = level;
			teamOrgnization.saveTime = saveTime;
			teamOrgnization.details = details;

			// Removing the old entry for this area and level keeps one organization per pair.
			var addedList = list.Filter(l => l.areaId != areaId || l.level != level);
			
			addedList.Add(teamOrgnization);
			Save(addedList);
			
		}
	}
}
