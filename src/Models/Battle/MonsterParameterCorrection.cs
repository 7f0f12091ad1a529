/*
 * Holds a monster's stat corrections as Rate multipliers plus flat counts, applies them to a
 * BattleMonsterParameter, and combines two corrections with +. MonsterOriginalParameter records
 * base stats and travels with a correction, but Apply does not read it. Corrections are usually
 * summed first and then applied once.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle
{
	/// <summary>
	/// 補正を適用する前のモンスターの元パラメータを保持するクラス.
	/// </summary>
	public class MonsterOriginalParameter
	{
		/// <summary>属性</summary>
		public Element element;
		/// <summary>体力</summary>
		public long lifePoint;
		/// <summary>攻撃度</summary>
		public long attackPower;
		/// <summary>回復度</summary>
		public long curePower;
		/// <summary>攻撃間隔</summary>
		public long speed;
		/// <summary>攻撃回数</summary>
		public int attackCount;
	}

	/// <summary>
	/// 補正値のための雛形クラス.
	/// </summary>
	public class MonsterParameterCorrection
	{
		/// <summary>体力</summary>
		public Rate lifePoint;
		/// <summary>攻撃度</summary>
		public Rate attackPower;
		/// <summary>回復度</summary>
		public Rate curePower;
		/// <summary>速度</summary>
		public Rate speed;
		/// <summary>クリティカル確率</summary>
		public Rate criticalPossibility;
		/// <summary>クリティカルダメージ</summary>
		public Rate criticalDamage;
		/// <summary>攻撃回数</summary>
		public int attackCount;
		/// <summary>連撃に成功した時の攻撃テロップ続行回数</summary>
		public int addAttackCount;
		/// <summary>属性耐性</summary>
		public List<MonsterElementResist> resist;
		/// <summary>属性相性の補正値</summary>
		public Rate elementWeakBonus;
		/// <summary>定義したパラメータが適用される際の元の値</summary>
		public MonsterOriginalParameter originalParameter;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MonsterParameterCorrection()
		{
			// Every Rate field gets its own instance, so a fresh correction can go straight into
			// Apply or + without a null check. The zero counts add nothing when summed.
			lifePoint = new Rate();
			attackPower = new Rate();
			curePower = new Rate();
			speed = new Rate();
			criticalPossibility = new Rate();
			criticalDamage = new Rate();
			attackCount = 0;
			addAttackCount = 0;
			resist = new List<MonsterElementResist>();
			elementWeakBonus = new Rate();
			originalParameter = new MonsterOriginalParameter();
		}

		/// <summary>
		/// 第一引数のバトルモンスターに補正値を適用する
		/// </summary>
		/// <param name="param">バトルモンスターパラメータ.</param>
		public BattleMonsterParameter Apply(BattleMonsterParameter param)
		{
			// Maximum and current life are both passed through the same rate, so a monster that is
			// already damaged keeps its life in step with its new maximum.
			param.MaxLifePoint = lifePoint.convert(param.MaxLifePoint);
			param.LifePoint = lifePoint.convert(param.LifePoint);
			param.AttackPoint = attackPower.convert(param.AttackPoint);
			param.CurePower = curePower.convert(param.CurePower);
			param.ActiveSpeed = speed.convert(param.ActiveSpeed);
			// Attack counts are added as flat values, not scaled. For example, a base of 1 with a
			// correction of 2 gives 3.
			param.AttackCount = param.AttackCount + attackCount;
			param.AddAttackCount = param.AddAttackCount + addAttackCount;
			// When the parameter has no resist list, it takes a copy of this correction's list, so
			// later AddRange calls on either object leave the other as it is.
			if (param.Resist != null) param.Resist.AddRange(resist);
			else param.Resist = new List<MonsterElementResist>(resist);
			// The critical and element bonuses are merged as Rate values into the parameter's own
			// rates. They are not converted into a number as the stats above are.
			param.CriticalDamage += criticalDamage;
			param.CriticalPossibility += criticalPossibility;
			param.ElementWeakBonus += elementWeakBonus;
			return param;
		}

		/// <summary>
		/// b を a の後に合成して MonsterParameterCorrection を返す.
		/// </summary>
		/// <param name="a">MonsterParameterCorrection.</param>
		/// <param name="b">MonsterParameterCorrection.</param>
		public static MonsterParameterCorrection operator +(MonsterParameterCorrection a, MonsterParameterCorrection b)
		{
			var ret = new MonsterParameterCorrection ();
			// Each Rate field is combined with Rate's own + operator. The integer counts below are
			// plain sums.
			ret.lifePoint = a.lifePoint + b.lifePoint;
			ret.attackPower = a.attackPower + b.attackPower;
			ret.curePower = a.curePower + b.curePower;
			ret.speed = a.speed + b.speed;
			ret.attackCount = a.attackCount + b.attackCount;
			ret.addAttackCount = a.addAttackCount + b.addAttackCount;
			ret.criticalPossibility = a.criticalPossibility + b.criticalPossibility;
			ret.criticalDamage = a.criticalDamage + b.criticalDamage;
			// Resist entries from a come first, then those from b. Duplicates are kept.
			ret.resist.AddRange(a.resist);
			ret.resist.AddRange(b.resist);
			ret.elementWeakBonus = a.elementWeakBonus + b.elementWeakBonus;
			// The original-parameter object is shared by reference, not copied, and b's wins over
			// a's. If both are null, ret keeps the empty one made by its constructor.
			if (b.originalParameter != null) ret.originalParameter = b.originalParameter;
			else if( a.originalParameter != null ) ret.originalParameter = a.originalParameter;
			return ret;
		}
	}
}
