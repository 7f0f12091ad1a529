/*
 * One mission's result, with status text parsed on every read into three states that the flags
 * derive from.
 */
using System;

using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
    public class UserMissionResult : BaseEntity
    {
        public enum UserMissionResultStatus
        {
            NotClearedAndRewardNotReceived,
            ClearedAndRewardNotReceived,
            ClearedAndRewardReceived,
        }

        public long id;
        public long userId;
        public string startTime;
        public string status;

        public UserMissionResultStatus Status { get { return Enum<UserMissionResultStatus>.Parse(status, true); } }
        /// <summary>
        /// Cleared covers both cleared states; IsStatusRewardReceived and CanReceiveReward split
        /// them, so those two are never both true.
        /// </summary>
        public bool IsStatusCleared { get { return Status == UserMissionResultStatus.ClearedAndRewardNotReceived || Status == UserMissionResultStatus.ClearedAndRewardReceived; } }
        public bool IsStatusRewardReceived { get { return Status == UserMissionResultStatus.ClearedAndRewardReceived; } }
        public bool CanReceiveReward { get { return Status == UserMissionResultStatus.ClearedAndRewardNotReceived; } }
    }
}
