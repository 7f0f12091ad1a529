/*
 * A time-boxed set of missions; its kind and its start and end strings are parsed on every access.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    using Selririx.Moefan.Utils;

    public class MissionSetLoop : BaseEntity
    {
        public string loopKind;
        public string startTime;
        public string endTime;

        public List<MissionSetItem> missionSetItems;

        public DateTime StartTime { get { return Parse(this.startTime); } }
        public DateTime EndTime { get { return Parse(this.endTime); } }

        public enum MissionSetLoopKind
        {
            Daily, Weekly, Always
        }

        public MissionSetLoopKind LoopKind
        {
            get { return Utils.Enum<MissionSetLoopKind>.Parse(this.loopKind, true); }
        }

        public bool IsOpened(DateTime now)
        {
            // The start is inclusive and the end exclusive: with the end at 00:00, a now of
            // exactly 00:00 already counts as closed.
            return this.StartTime <= now && now < this.EndTime;
        }
    }
}
