/*
 * A mutable stat block for a monster in battle. The constructor creates the rate fields and the
 * resist list, so they start non-null. The executor combines AttackCount and AddAttackCount as
 * max(AttackCount, 1) + AddAttackCount, so 0 and 2 give three attacks.
 */
using System.Collections.Generic;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle
{
	public class BattleMonsterParameter
	{
		public BattleMonsterParameter()
		{
			CriticalPossibility					= new Rate ();
			CriticalDamage						= new Rate ();
			ElementWeakBonus					= new Rate ();
			Resist								= new List<MonsterElementResist> ();
		}
		
		public long MaxLifePoint			{ get; set; } //最大HP
		public long LifePoint				{ get; set; } //HP
		public long AttackPoint				{ get; set; } //攻撃力
		public long CurePower				{ get; set; } //回復力
		public long DefensePoint			{ get; set; } //守備力
		public long ActiveSpeed				{ get; set; } //行動速度
		public int AttackCount				{ get; set; } //攻撃回数
		public int AddAttackCount			{ get; set; } //追加攻撃回数
		public Element Element				{ get; set; } //属性
		public List<MonsterElementResist> Resist
											{ get; set; } //属性耐性
		public Rate CriticalPossibility		{ get; set; } //クリティカル率
		public Rate CriticalDamage			{ get; set; } //クリティカル倍率
		public Rate ElementWeakBonus		{ get; set; } //属性有利時の相手に与える与ダメージ倍率
	}
}
