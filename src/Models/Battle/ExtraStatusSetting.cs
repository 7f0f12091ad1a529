using UnityEngine;

namespace Selririx.Moefan.Models.Battle
{
	/// <summary>
	/// 追加ステータスに必要な設定値を定義するクラス.
	/// </summary>
	public class ExtraStatusSetting
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="imageId">アイコン画像のID.</param>
		/// <param name="name">表示名.</param>
		/// <param name="isBuff">味方に有効な効果か.</param>
		/// <param name="isDebuff">敵に対して有効な効果か.</param>
		/// <param name="isShow">画面に表示するか.</param>
		private ExtraStatusSetting(long imageId, string name, bool isBuff, bool isDebuff, bool isShow)
		{
			// Only the static factories below call this constructor, so every setting carries one
			// of a fixed set of flag combinations.
			this.ImageId = imageId;
			this.Name = name;
			this.IsBuff = isBuff;
			this.IsDebuff = isDebuff;
			this.IsShow = isShow;
		}
		
		/// <summary>
		/// アイコン画像のID.
		/// </summary>
		/// <value>The image identifier.</value>
		public long ImageId { get; private set; }
		/// <summary>
		/// 表示名.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; private set; }
		/// <summary>
		/// 味方に有効な効果か.
		/// </summary>
		/// <value>true:味方に有効である, false:味方に有効ではない.</value>
		public bool IsBuff { get; private set; }
		/// <summary>
		/// 敵に対して有効な効果か.
		/// </summary>
		/// <value>true:敵に対して有効である, false:敵に対して有効ではない.</value>
		public bool IsDebuff { get; private set; }
		/// <summary>
		/// 画面に表示するか.
		/// </summary>
		/// <value>true:画面に表示する, false:画面に表示しない.</value>
		public bool IsShow { get; private set; }

		/// <summary>
		/// 表示しない追加ステータスを生成する.
		/// </summary>
		/// <returns>追加ステータス設定.</returns>
		public static ExtraStatusSetting CreateInvisible()
		{
			// The invisible setting gets an empty name and image ID 0 because nothing shown on
			// screen reads them.
			return CreateInvisible(string.Empty);
		}
		/// <summary>
		/// 表示しない追加ステータスを生成する.
		/// </summary>
		/// <param name="name">追加ステータスの名称.</param>
		/// <returns>追加ステータス設定.</returns>
		public static ExtraStatusSetting CreateInvisible(string name)
		{
			// Invisible settings count as buffs (isBuff true, isDebuff false) and are never shown,
			// so code that sorts by IsBuff puts them on the friendly side.
			return new ExtraStatusSetting(0, name, true, false, false);
		}

		/// <summary>
		/// バリアを生成する.
		/// </summary>
		/// <param name="imageId">画像のID.</param>
		/// <param name="name">表示する際の名称.</param>
		/// <returns>追加ステータス設定.</returns>
		public static ExtraStatusSetting CreateBarrier(long imageId, string name)
		{
			// A barrier is a buff but, unlike the other buffs, IsShow is false, so it gets no
			// status icon even though it has an image ID.
			return new ExtraStatusSetting(imageId, name, true, false, false);
		}
		/// <summary>
		/// 攻撃力上昇を生成する.
		/// </summary>
		/// <param name="imageId">画像のID.</param>
		/// <param name="name">表示する際の名称.</param>
		/// <returns>追加ステータス設定.</returns>
		public static ExtraStatusSetting CreateAttackBuff(long imageId, string name)
		{
			return new ExtraStatusSetting(imageId, name, true, false, true);
		}
		/// <summary>
		/// 防御力上昇を生成する.
		/// </summary>
		/// <param name="imageId">画像のID.</param>
		/// <param name="name">表示する際の名称.</param>
		/// <returns>追加ステータス設定.</returns>
		public static ExtraStatusSetting CreateDefenseBuff(long imageId, string name)
		{
			return new ExtraStatusSetting(imageId, name, true, false, true);
		}
		/// <summary>
		/// 行動速度上昇を生成する.
		/// </summary>
		/// <param name="imageId">画像のID.</param>
		/// <param name="name">表示する際の名称.</param>
		/// <returns>追加ステータス設定.</returns>
		public static ExtraStatusSetting CreateActiveSpeedBuff(long imageId, string name)
		{
			return new ExtraStatusSetting(imageId, name, true, false, true);
		}
		/// <summary>
		/// 攻撃力低下を生成する.
		/// </summary>
		/// <param name="imageId">画像のID.</param>
		/// <param name="name">表示する際の名称.</param>
		/// <returns>追加ステータス設定.</returns>
		public static ExtraStatusSetting CreateAttackDebuff(long imageId, string name)
		{
			// Every debuff factory sets isBuff false and isDebuff true; no factory sets both flags
			// or clears both.
			return new ExtraStatusSetting(imageId, name, false, true, true);
		}
		/// <summary>
		/// 防御力低下を生成する.
		/// </summary>
		/// <param name="imageId">画像のID.</param>
		/// <param name="name">表示する際の名称.</param>
		/// <returns>追加ステータス設定.</returns>
		public static ExtraStatusSetting CreateDefenseDebuff(long imageId, string name)
		{
			return new ExtraStatusSetting(imageId, name, false, true, true);
		}
		/// <summary>
		/// 行動速度低下を生成する.
		/// </summary>
		/// <param name="imageId">画像のID.</param>
		/// <param name="name">表示する際の名称.</param>
		/// <returns>追加ステータス設定.</returns>
		public static ExtraStatusSetting CreateActiveSpeedDebuff(long imageId, string name)
		{
			return new ExtraStatusSetting(imageId, name, false, true, true);
		}
		/// <summary>
		/// スリープを生成する.
		/// </summary>
		/// <param name="imageId">画像のID.</param>
		/// <param name="name">表示する際の名称.</param>
		/// <returns>追加ステータス設定.</returns>
		public static ExtraStatusSetting CreateSleep(long imageId, string name)
		{
			return new ExtraStatusSetting(imageId, name, false, true, true);
		}
		/// <summary>
		/// 沈黙を生成する.
		/// </summary>
		/// <param name="imageId">画像のID.</param>
		/// <param name="name">表示する際の名称.</param>
		/// <returns>追加ステータス設定.</returns>
		public static ExtraStatusSetting CreateSilence(long imageId, string name)
		{
			return new ExtraStatusSetting(imageId, name, false, true, true);
		}
		/// <summary>
		/// スタンを生成する.
		/// </summary>
		/// <param name="imageId">画像のID.</param>
		/// <param name="name">表示する際の名称.</param>
		/// <returns>追加ステータス設定.</returns>
		public static ExtraStatusSetting CreateStun(long imageId, string name)
		{
			return new ExtraStatusSetting(imageId, name, false, true, true);
		}
		/// <summary>
		/// レジストを生成する.
		/// </summary>
		/// <param name="imageId">画像のID.</param>
		/// <param name="name">表示する際の名称.</param>
		/// <returns>追加ステータス設定.</returns>
		public static ExtraStatusSetting CreateResist(long imageId, string name)
		{
			// Resist is flagged as a buff that is shown, just like the stat buffs.
			return new ExtraStatusSetting(imageId, name, true, false, true);
		}
		/// <summary>
		/// バインドを生成する.
		/// </summary>
		/// <param name="imageId">画像のID.</param>
		/// <param name="name">表示する際の名称.</param>
		/// <returns>追加ステータス設定.</returns>
		public static ExtraStatusSetting CreateBind(long imageId, string name)
		{
			// Bind is a debuff with IsShow false, the only hidden debuff, so it is applied without
			// an icon appearing.
			return new ExtraStatusSetting(imageId, name, false, true, false);
		}
		/// <summary>
		/// バフを生成する.
		/// </summary>
		/// <param name="imageId">画像のID.</param>
		/// <param name="name">表示する際の名称.</param>
		/// <returns>追加ステータス設定.</returns>
		public static ExtraStatusSetting CreateBuff(long imageId, string name)
		{
			// The generic buff uses the same flags as the stat buffs; only the name and image tell
			// them apart.
			return new ExtraStatusSetting(imageId, name, true, false, true);
		}
	}
}
