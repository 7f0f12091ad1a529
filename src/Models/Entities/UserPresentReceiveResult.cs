/*
 * Holds the reply to receiving presents: the updated user, the received monsters, the remaining
 * presents and one Result per present. Each Result keeps its status and reason as strings, and
 * GetStatus and GetReason map them to enums by exact, case-sensitive name.
 */
using Selririx.Moefan.Utils;
using System.Collections.Generic;
using System.ComponentModel;

namespace Selririx.Moefan.Models.Entities
{
	public class UserPresentReceiveResult
	{
		/// <summary>受け取り後のユーザ情報</summary>
		public User user;

		/// <summary>受け取り後のモンスター</summary>
		public List<GotUserMonster> receivedUserMonsters;

		/// <summary>受け取り後のプレゼント</summary>
		public List<UserPresent> userPresents;

		/// <summary>受け取り結果</summary>
		public List<Result> results;

		/// <summary>受け取り結果</summary>
		public class Result
		{
			public enum Status
			{
				Receive,
				Skip
			}

			public enum Reason
			{
				MonsterStockFull
			}

			/// <summary>受け取り結果</summary>
			public string status;

			/// <summary>受け取りに失敗した理由</summary>
			public string reason;

			/// <summary>プレゼント</summary>
			public UserPresent userPresent;

			public Status GetStatus()
			{
				return GetStatus(status);
			}

			public Reason GetReason()
			{
				return GetReason(reason);
			}

			/// <summary>
			/// Any other string, including null, falls through the switch and throws
			/// InvalidEnumArgumentException; GetReason does the same for anything but
			/// "MonsterStockFull".
			/// </summary>
			public static Status GetStatus(string name)
			{
				switch (name)
				{
					case "Receive":
						return Status.Receive;
					case "Skip":
						return Status.Skip;
				}
				throw new InvalidEnumArgumentException(name);
			}

			public static Reason GetReason(string name)
			{
				switch (name)
				{
					case "MonsterStockFull":
						return Reason.MonsterStockFull;
				}
				throw new InvalidEnumArgumentException(name);
			}
		}
	}
}
