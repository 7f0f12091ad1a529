/*
 * One mission slot in a set: the mission plus optional progress and result. Null fields are
 * exposed as Option, and the result's status flags are reduced to plain bools.
 */
using System;

namespace Selririx.Moefan.Models.Entities
{
    using Selririx.Moefan.Utils;

    public class MissionSetItem : BaseEntity
    {
        public long id;
        public int displayOrder;

        public Mission mission;
        public UserMissionProgress progress;    // nullable
        public UserMissionResult result;        // nullable

        public Option<UserMissionProgress> Progress
        {
            get
            {
                if (this.progress == null) { return new None<UserMissionProgress>(); }
                return new Some<UserMissionProgress>(this.progress);
            }
        }

        public Option<UserMissionResult> Result
        {
            get
            {
                if (this.result == null) { return new None<UserMissionResult>(); }
                return new Some<UserMissionResult>(this.result);
            }
        }


        /// <summary>
        /// With no result this is false; otherwise it returns the result's own IsStatusCleared.
        /// </summary>
        public bool IsResultStatusCleared
        {
            get
            {
                return Result.Map(r => StructUtil.Wrap(r.IsStatusCleared)).GetOrElse(false);
            }
        }
        public bool IsResultStatusRewardReceived
        {
            get
            {
                return Result.Map(r => StructUtil.Wrap(r.IsStatusRewardReceived)).GetOrElse(false);
            }
        }
        /// <summary>
        /// As with the two properties above, a missing result gives false, so an item without a
        /// result never shows as claimable.
        /// </summary>
        public bool CanReceiveReward
        {
            get
            {
                return Result.Map(r => StructUtil.Wrap(r.CanReceiveReward)).GetOrElse(false);
            }
        }
    }
}
