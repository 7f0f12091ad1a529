/*
 * Response to receiving a login bonus: the updated user, main and event rewards as Result entries,
 * donations and ads. The Get methods expose a missing reward as None.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    using Selririx.Moefan.Utils;

    public class LoginBonusReceiveResult
    {
        public User user;
        public Result mainItem;
        public Result eventItem;
        public List<Donation> donations;    // 寄付金
        public List<Advertisement> advertisements;  // ログインボーナス受領成功時の広告表示
        public List<string> loginBonusReceivedUrls; // 商用連携用への外部ページ表示(未使用)


        /// <summary>
        /// Wraps the nullable mainItem, so callers test for it through Option rather than a null
        /// check.
        /// </summary>
        public Option<Result> GetMainItem()
        {
            if (mainItem == null)
            {
                return new None<Result>();
            }
            return new Some<Result>(mainItem);
        }

        /// <summary>
        /// Wraps eventItem the same way; a missing event reward gives None.
        /// </summary>
        public Option<Result> GetEventItem()
        {
            if (eventItem == null)
            {
                return new None<Result>();
            }
            return new Some<Result>(eventItem);
        }

        /// <summary>
        /// One received reward: its id, message, voice id and the present granted.
        /// </summary>
        public class Result
        {
            public long id;
            public string message;
            public string voiceId;
            public UserPresent userPresent;
        }

        public class Donation
        {
            public string kind;
            public long amount;

            public enum Kind
            {
                GachaPoint
            }

            public Kind GetKind()
            {
                return GetKind(this.kind);
            }

            /// <summary>
            /// Only "GachaPoint" is recognised. Any other string, or null, throws
            /// InvalidEnumArgumentException.
            /// </summary>
            public static Kind GetKind(string name)
            {
                switch (name)
                {
                    case "GachaPoint": return Kind.GachaPoint;
                    default: throw new System.ComponentModel.InvalidEnumArgumentException(name);
                }
            }
        }

    }
}
