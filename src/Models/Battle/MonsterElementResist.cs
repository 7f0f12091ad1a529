using UnityEngine;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle
{
	/// <summary>
	/// モンスターの属性耐性とそのレートをセットで保持するクラス.
	/// </summary>
	public class MonsterElementResist
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="element">属性.</param>
		/// <param name="rate">レート.</param>
		public MonsterElementResist(Element element, Rate rate)
		{
			// Both properties keep public setters, so a resist added to a list can still be
			// changed later through the same reference.
			this.Element = element;
			this.Rate = rate;
		}
		
		/// <summary>
		/// 属性
		/// </summary>
		/// <value>属性.</value>
		public Element Element { get; set; }
		/// <summary>
		/// レート
		/// </summary>
		/// <value>レート.</value>
		public Rate Rate { get; set; }
	}
}
