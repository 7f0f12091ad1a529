/*
 * Describes one present waiting to be received: the item it grants, its count, optional monster
 * stats and time strings. Helpers turn these into Options and test expiry. The monster stat
 * accessors give Some only when the item kind is Monster, so a stored 0 on another kind is never
 * reported as a real stat.
 */
using Selririx.Moefan.Utils;
using System;

namespace Selririx.Moefan.Models.Entities
{
	public class UserPresent : BaseEntity
	{
		/// <summary>プレゼントID</summary>
		public long id;

		/// <summary>アイテム種別</summary>
		public string itemKind;

		/// <summary>アイテムID</summary>
		public long itemId;

		/// <summary>アイテムの個数</summary>
		public long itemCount;

		/// <summary>モンスターレベル</summary>
		public int monsterLevel;

		/// <summary>HP値</summary>
		public int monsterLifePointPlus;

		/// <summary>攻撃値</summary>
		public int monsterAttackPowerPlus;

		/// <summary>回復値</summary>
		public int monsterCurePowerPlus;

		/// <summary>素早さ値</summary>
		public int monsterSpeedPlus;

		/// <summary>名前</summary>
		public string name;

		/// <summary>説明</summary>
		public string description;

		/// <summary>有効期限</summary>
		public string expiryTime;

		/// <summary>受け取り日時</summary>
		public string deliveredTime;

		/// <summary>
		/// 有効期限切れかどうか
		/// </summary>
		public bool Expired()
		{
			Option<DateTime> expiryTime = GetExpiryTime();
			// A present with no expiry time never expires, because None maps to false. Otherwise
			// it counts as expired from the exact expiry moment on, compared against local
			// DateTime.Now.
			return expiryTime.Map(d => { DateTime now = DateTime.Now; return (now >= d).Wrap(); }).GetOrElse(false);
		}

		/// <summary>
		/// 有効期限を返す
		/// </summary>
		public Option<DateTime> GetExpiryTime()
		{
			// A null expiryTime gives None; any other string goes to Parse.
			if (expiryTime == null)
			{
				return new None<DateTime>();
			}
			return new Some<DateTime>(Parse(expiryTime));
		}

		public Option<long> ItemId
		{
			get
			{
				Item.Kind kind = GetItemKind();
				// Gold and stone have no item ID, so None is returned for them.
				if (kind == Item.Kind.Gold || kind == Item.Kind.Stone)
				{
					return new None<long>();
				}

				return new Some<long>(itemId);
			}
		}

		public Option<int> MonsterLevel
		{
			get
			{
				Item.Kind kind = GetItemKind();
				// Each Monster* property below follows this same rule: Some for Monster presents,
				// None for every other kind.
				if (kind != Item.Kind.Monster)
				{
					return new None<int>();
				}

				return new Some<int>(monsterLevel);
			}
		}

		public Option<int> MonsterAttackPowerPlus
		{
			get
			{
				Item.Kind kind = GetItemKind();
				if (kind != Item.Kind.Monster)
				{
					return new None<int>();
				}

				return new Some<int>(monsterAttackPowerPlus);
			}
		}

		public Option<int> MonsterSpeedPlus
		{
			get
			{
				Item.Kind kind = GetItemKind();
				if (kind != Item.Kind.Monster)
				{
					return new None<int>();
				}

				return new Some<int>(monsterSpeedPlus);
			}
		}

		public Option<int> MonsterCurePowerPlus
		{
			get
			{
				Item.Kind kind = GetItemKind();
				if (kind != Item.Kind.Monster)
				{
					return new None<int>();
				}

				return new Some<int>(monsterCurePowerPlus);
			}
		}

		public Option<int> MonsterLifePointPlus
		{
			get
			{
				Item.Kind kind = GetItemKind();
				if (kind != Item.Kind.Monster)
				{
					return new None<int>();
				}

				return new Some<int>(monsterLifePointPlus);
			}
		}

		/// <summary>
		/// The raw itemKind string is converted on every call, and each Option property above calls
		/// this each time it is read.
		/// </summary>
		public Item.Kind GetItemKind()
		{
			return Item.GetKind(itemKind);
		}
	}
}
