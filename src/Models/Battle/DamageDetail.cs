/*
 * Immutable record of one damage event against one target: every property has a private setter and
 * is filled only through Create.
 */
using UnityEngine;

namespace Selririx.Moefan.Models.Battle
{
	/// <summary>
	/// ダメージの損失情報
	/// </summary>
	public class DamageDetail
	{
		public DamageDetail ()
		{

		}
		
		/// <summary>
		/// ダメージの対象者
		/// </summary>
		public BattleObject Target { get; private set; }
		
		/// <summary>
		/// 補正前のダメージ
		/// </summary>
		public long BaseDamage { get; private set; }
		
		/// <summary>
		/// 補正後のダメージ
		/// </summary>
		public long FinalDamage { get; private set; }
		
		/// <summary>
		/// 生命力により低減したダメージ。
		/// </summary>
		public long LifeDamage { get; private set; }

		/// <summary>
		/// 属性有利があるか
		/// </summary>
		public bool IsEnhanceElement { get; private set; }
	
		/// <summary>
		/// 属性不利があるか
		/// </summary>
		public bool IsWeakElement { get; private set; }
	
		/// <summary>
		/// クリティカルか
		/// </summary>
		public bool IsCritical { get; private set; }
		
		/// <summary>
		/// 反射ダメージか(毒ダメージなど、ダメージ発生イベントだが攻撃動作としない時などがある。)
		/// </summary>
		public bool IsReflect { get; private set; }
		
		/// <summary>
		/// Arguments are positional: base, final and life damage, then the enhance, weak, critical
		/// and reflect flags in that order. The four bools share a type, so swapped arguments still
		/// compile. The last argument becomes IsReflect, which ActionDetail.HasReflect reads.
		/// </summary>
		public static DamageDetail Create (BattleObject Target,
			long BaseDamage,
			long FinalDamage,
			long LifeDamage,
			bool IsEnhanceElement,
			bool IsWeakElement,
			bool IsCritical,
			bool IsRefelect)
		{
			var result = new DamageDetail ();
			
			result.Target = Target;
			result.BaseDamage = BaseDamage;
			result.FinalDamage = FinalDamage;
			result.LifeDamage = LifeDamage;
			result.IsEnhanceElement = IsEnhanceElement;
			result.IsWeakElement = IsWeakElement;
			result.IsCritical = IsCritical;
			result.IsReflect = IsRefelect;

			return result;
		}
		
	}

}
