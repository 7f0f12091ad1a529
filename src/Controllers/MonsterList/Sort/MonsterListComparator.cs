/*
 * Defines the comparators that order WrappedUserMonster entries for the monster list, each reading
 * one field or derived value of the two entries and returning their difference. The abstract base
 * holds the chosen Order and routes Compare to the subclass's DoCompare, passing the arguments
 * swapped when the order is Desc so that higher values come first. Sort controllers chain several
 * of these and use the first non-zero result, so each comparator mainly needs the right sign. Two
 * comparators read a dictionary from the caller, keyed by UserMonster.id, so values can be looked
 * up instead of recomputed on each comparison.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public abstract class MonsterListComparator
	{
		public enum Order
		{
			Desc, Asc
		}
		/// <summary>
		/// Fixed at construction; it decides in Compare whether DoCompare sees its arguments
		/// swapped.
		/// </summary>
		private Order order;

		public MonsterListComparator(Order order)
		{
			this.order = order;
		}

		protected bool IsAsc()
		{
			return this.order == Order.Desc;
		}

		protected bool IsDesc()
		{
			return this.order == Order.Desc;
		}

		/// <summary>
		/// Public entry used by the sort controllers. With a Desc order the arguments reach
		/// DoCompare swapped: for levels 10 and 20, DoCompare(b, a) gives 20 - 10 = 10, which is
		/// positive, so the level-20 entry sorts first. With Asc they pass through unchanged and
		/// the result stays ascending.
		/// </summary>
		public int Compare(WrappedUserMonster a, WrappedUserMonster b)
		{
			if (IsAsc())
			{
				return DoCompare(b, a);
			}
			else
			{
				return DoCompare(a, b);
			}
		}

		/// <summary>
		/// Must return negative, zero or positive when a comes before, ties with, or comes after b
		/// in ascending order; zero hands the pair to the next comparator in the chain.
		/// </summary>
		protected abstract int DoCompare(WrappedUserMonster a, WrappedUserMonster b);
	}

	public class LevelComparator : MonsterListComparator
	{
		public LevelComparator(Order order) : base(order)
		{
		}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			return a.UserMonster.level - b.UserMonster.level;
		}
	}

	public class ElementComparator : MonsterListComparator
	{
		public ElementComparator(Order order) : base(order)
		{
		}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			// Compares the sort numbers that Elements.GetSortNum gives each element, not the
			// elements themselves; sort numbers 1 and 3 give -2, so under Asc the first entry goes
			// first.
			return Elements.GetSortNum(a.Monster.GetElement()) - Elements.GetSortNum(b.Monster.GetElement());
		}
	}

	public class RarityComparator : MonsterListComparator
	{
		public RarityComparator(Order order) : base(order)
		{
		}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			return a.Monster.rarity - b.Monster.rarity;
		}
	}

	public class MonsterDisplayOrderComparator : MonsterListComparator
	{
		public MonsterDisplayOrderComparator(Order order) : base(order)
		{
		}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			return (int) (a.Monster.displayOrder - b.Monster.displayOrder);
		}
	}

	public class LoveLevelComparator : MonsterListComparator
	{
		public LoveLevelComparator(Order order) : base(order)
		{
		}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			return a.UserMonster.currentLoveLevel.level - b.UserMonster.currentLoveLevel.level;
		}
	}

	public class GotTimeComparator : MonsterListComparator
	{
		public GotTimeComparator(Order order) : base(order)
		{
		}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			// TotalSeconds is cast to int, so entries got less than a second apart compare equal
			// and the next comparator decides.
			return (int) a.GotTime.Subtract(b.GotTime).TotalSeconds;
		}
	}

	public class MonsterIdComparator : MonsterListComparator
	{
		public MonsterIdComparator(Order order) : base(order)
		{
		}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			return (int) (a.Monster.id - b.Monster.id);
		}
	}

	public class LastDatedTimeComparator : MonsterListComparator
	{
		/// <summary>
		/// This empty dictionary is replaced by the constructor argument; the last-dated sort
		/// controller fills it only with ids that have a recorded date.
		/// </summary>
		private Dictionary<long, DateTime> cache = new Dictionary<long, DateTime>();

		public LastDatedTimeComparator(Order order, Dictionary<long, DateTime> cache) : base(order)
		{
			this.cache = cache;
		}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			// A missing key means the monster has no recorded date.
			var aLastDatedTimeOption = cache.GetValueOption(a.UserMonster.id);
			var bLastDatedTimeOption = cache.GetValueOption(b.UserMonster.id);

			// A dated monster ranks above an undated one, so under Desc the swapped call puts
			// dated monsters first and undated ones last.
			if (aLastDatedTimeOption.IsDefined() && !bLastDatedTimeOption.IsDefined())
			{
				return 1;
			}
			if (!aLastDatedTimeOption.IsDefined() && bLastDatedTimeOption.IsDefined())
			{
				return -1;
			}
			if (aLastDatedTimeOption.IsDefined() && bLastDatedTimeOption.IsDefined())
			{
				// Only the sign of the difference is returned; equal times, like two undated
				// monsters, reach return 0.
				var subtractMilliseconds =  aLastDatedTimeOption.Get().Subtract(bLastDatedTimeOption.Get()).TotalMilliseconds;
				if (subtractMilliseconds != 0.0D)
				{
					return subtractMilliseconds > 0.0D ? 1 : -1;
				}
			}
			return 0;
		}
	}

	public class TotalPlusComparator : MonsterListComparator
	{
		public TotalPlusComparator(Order order) : base(order)
		{
		}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			return  (int) (a.GetTotalPointPlus() - b.GetTotalPointPlus());
		}
	}

	public class LifePointPlusComparator : MonsterListComparator
	{
		public LifePointPlusComparator(Order order) : base(order)
		{
		}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			return (int) (a.LifePoint - b.LifePoint);
		}
	}

	public class AttackPowerPlusComparator : MonsterListComparator
	{
		public AttackPowerPlusComparator(Order order) : base(order)
		{
		}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			return (int) (a.AttackPower - b.AttackPower);
		}
	}

	public class CurePowerPlusComparator : MonsterListComparator
	{
		public CurePowerPlusComparator(Order order) : base(order)
		{
		}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			return (int) (a.CurePower - b.CurePower);
		}
	}

	public class SpeedPlusComparator : MonsterListComparator
	{
		public SpeedPlusComparator(Order order) : base(order)
		{
		}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			return (int) (a.Speed - b.Speed);
		}
	}

	public class HavingFoodAbilityComparator : MonsterListComparator
	{
		/// <summary>
		/// Replaced by the caller's dictionary of precomputed counts keyed by UserMonster.id.
		/// </summary>
		private Dictionary<long, int> cache = new Dictionary<long, int>();

		public HavingFoodAbilityComparator(Order order, Dictionary<long, int> cache) : base(order)
		{
			this.cache = cache;
		}

		protected override int DoCompare(WrappedUserMonster a, WrappedUserMonster b)
		{
			// When an id is absent from the cache, the count is computed here on every comparison
			// and is not written back.
			int aHavingFoodAbility = cache.GetValueOption(a.UserMonster.id).GetOrElse(() => StructUtil.Wrap(CountFoodAbilityArmed(a.UserMonster)));
			int bHavingFoodAbility = cache.GetValueOption(b.UserMonster.id).GetOrElse(() => StructUtil.Wrap(CountFoodAbilityArmed(b.UserMonster)));
			return aHavingFoodAbility - bHavingFoodAbility;
		}

		public static int CountFoodAbilityArmed(UserMonster userMonster)
		{
			// Counts only the ids that FoodAbility classifies as Normal; ids of any other kind are
			// skipped.
			return userMonster.foodAbilityIds.Filter(id => IsFoodAbilityIdKindNormal(id)).Count;
		}

		private static bool IsFoodAbilityIdKindNormal(long foodAbilityIdOrEmptyOrLocked)
		{
			var foodAbilityIdKind = FoodAbility.GetFoodAbilityIdKind(foodAbilityIdOrEmptyOrLocked);
			return foodAbilityIdKind == FoodAbility.FoodAbilityIdKind.Normal;
		}
	}
}
