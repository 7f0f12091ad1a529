/*
 * Per-user mission settings where times and loop kind are stored as strings and exposed as typed
 * values. The Option properties map a null string to None and None back to null, converting
 * through the base class's Parse in both directions.
 */
using System;

using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
    public class UserMissionConfig : BaseEntity
    {
        /// <summary>
        /// Defaults: no loop kind, received-reward missions hidden, version 0; both time strings
        /// stay null, so both times start as None.
        /// </summary>
        public UserMissionConfig()
        {
            missionSetLoopKind = null;
            isVisibleRewardReceivedMission = false;
            latestVersion = 0L;
        }

		public string missionSetLoopKind;
		public bool isVisibleRewardReceivedMission;
		public long latestVersion;
        public string lastReadTime;
        public string lastUpdatedTime;

        public Option<DateTime> LastReadTime
        {
            get { return lastReadTime == null ? (Option<DateTime>)new None<DateTime>() : new Some<DateTime>(Parse(lastReadTime)); }
            set { lastReadTime = value.IsDefined() ? Parse(value.Get()) : null; }
        }

        public Option<DateTime> LastUpdatedTime
        {
            get { return lastUpdatedTime == null ? (Option<DateTime>)new None<DateTime>() : new Some<DateTime>(Parse(lastUpdatedTime)); }
            set { lastUpdatedTime = value.IsDefined() ? Parse(value.Get()) : null; }
        }

        public Option<MissionSetLoop.MissionSetLoopKind> GetMissionSetLoopKindOption()
        {
            // Gives an Option instead of throwing, so callers must handle an unset or unmatched
            // kind; SetMissionSetLoopKind writes the name in the form read here.
            return Enum<MissionSetLoop.MissionSetLoopKind>.ParseOption(this.missionSetLoopKind, true);
        }

        public void SetMissionSetLoopKind(MissionSetLoop.MissionSetLoopKind loopKind)
        {
            this.missionSetLoopKind = loopKind.ToString();
        }
    }
}
