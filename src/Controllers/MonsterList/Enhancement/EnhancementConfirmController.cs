/*
 * Confirmation overlay for an enhancement. Initialize reads the calculator to fill the base
 * monster's icon, name, levels before and after, gained exp and gold cost. It also sets the exp
 * gauge, fills the sacrifice icon slots and builds the warning text. Finally it pushes a back-key
 * cancel action and plays FadeIn. OK closes and then calls onOk; cancel, from the button or the
 * back key, closes and then calls onCancel.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.MonsterList.Enhancement
{

	public class EnhancementConfirmController :  OverlayWindowContentController
	{
		public Image baseMonsterIconImage;
		public Text baseMonsterNameText;
		public Text beforeLevelText;
		public Text afterLevelText;
		public Text addExpText;
		// 総獲得経験値
		public Slider expSlider;
		// 拡張が確定した分のゲージ表示
		public RectTransform estimateExpGauge;
		public Text needGoldText;
		public List<UserMonsterCellController> monsterListSacrificeIconControllers;

		/// <summary>
		/// Shown only when there are warning lines, with its Text holding them joined by line
		/// breaks.
		/// </summary>
		public GameObject rareWarrningAreaObject;

		/// <summary>
		/// Stored by Initialize and called after Close; a null callback is skipped.
		/// </summary>
		private Action onOk;
		private Action onCancel;

		/// <summary>
		/// アニメーションの再生大元
		/// </summary>
		private BasicTweenPlayer tweenPlayer;

		public void Initialize (EnhancementCalculator enhancementCalculator, string alertString, Action onOk, Action onCancel)
		{
			this.onOk = onOk;
			this.onCancel = onCancel;

			// Popup窓をFadeInさせる。
			this.tweenPlayer = GetComponent<BasicTweenPlayer>();

			var baseUserMonster = enhancementCalculator.Base;
			var totalExp = enhancementCalculator.GetTotalExp();
			var totalNeedGold = enhancementCalculator.GetTotalNeedGold();
			// The level the base would reach, taken from the calculator's post-enhancement
			// monster.
			var afterLevel = enhancementCalculator.GetAfterExistentUserMonster().UserMonster.level;

			#region Base Monsterの情報をセット。
			baseMonsterIconImage.sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(baseUserMonster.Monster.GetBattleImageId());
			baseMonsterNameText.text = baseUserMonster.Monster.name;
			beforeLevelText.text = string.Format ("{0}", baseUserMonster.UserMonster.level);
			afterLevelText.text = string.Format ("{0}", afterLevel);
			addExpText.text = NumberUtil.ToStringWithComma (totalExp);
			needGoldText.text = NumberUtil.ToStringWithComma (totalNeedGold);

			SetGaugeValue(enhancementCalculator);

			// ☆３以上入ってたらアラートを出す。
			bool hasRareMonsterInSacrifice = false;

			var sacrificeUserMonsters = enhancementCalculator.GetSacrificeMonsters();
			var addLifePointPlus = 0;
			var addAttackPowerPlus = 0;
			var addCurePowerPlus = 0;
			var addSpeedPlus = 0;
			// The loop runs over the fixed icon slots. Slots past the sacrifice count are cleared,
			// and sacrifices past the slot count are neither shown nor counted in the rarity check
			// or the plus totals.
			for (var i = 0; i < monsterListSacrificeIconControllers.Count; i++)
			{
				var iconController = monsterListSacrificeIconControllers[i];
				if (sacrificeUserMonsters.Count <= i)
				{
					iconController.UnSet();
					continue;
				}

				var sacrificeUserMonster = sacrificeUserMonsters[i];
				// The info type is set before SetMonster and UpdateInfo so the cell shows no extra
				// info.
				iconController.InfoType = UserMonsterCellController.Info.None;
				iconController.SetMonster(sacrificeUserMonster);
				iconController.LoadImage();
				iconController.UpdateInfo ();

				if (!hasRareMonsterInSacrifice)
				{
					// Once a non-normal rarity is found the flag stays true, and later sacrifices
					// are no longer checked.
					hasRareMonsterInSacrifice = !Monster.IsNormalRarity(sacrificeUserMonster.Monster.rarity);
				}

				addLifePointPlus += sacrificeUserMonster.UserMonster.lifePointPlus;
				addAttackPowerPlus += sacrificeUserMonster.UserMonster.attackPowerPlus;
				addCurePowerPlus += sacrificeUserMonster.UserMonster.curePowerPlus;
				addSpeedPlus += sacrificeUserMonster.UserMonster.speedPlus;
			}

			var monster = baseUserMonster;

			var alertMessages = new List<string> ();

			if (hasRareMonsterInSacrifice)
			{
				alertMessages.Add ("★３以上のレアキャラクターが含まれています");
			}

			// Warns when any stat's plus value would go above 99. For example, base attack plus 90
			// with sacrifices adding 12 gives 102, so the warning is added; a total of exactly 99
			// does not trigger it.
			if (monster.UserMonster.lifePointPlus + addLifePointPlus > 99 || monster.UserMonster.attackPowerPlus + addAttackPowerPlus > 99 ||
				monster.UserMonster.curePowerPlus + addCurePowerPlus > 99 || monster.UserMonster.speedPlus + addSpeedPlus > 99)
			{
				alertMessages.Add ("最大値を超えたプラス値は切り捨てられます");
			}
			// 送られてきたアラートメッセージがあれば入れる
			else if(!alertString.IsEmpty()) {
				alertMessages.Add(alertString);
			}

			if (alertMessages.NonEmpty ())
			{
				rareWarrningAreaObject.SetActive (true);
				rareWarrningAreaObject.GetComponent<Text> ().text = "{0}".Formats (alertMessages.MkString ("\n"));
			}
			else
			{
				// メッセージがなければ非表示にする
				rareWarrningAreaObject.SetActive (false);
			}
			#endregion

			// AndroidBackKeyManagerのキーストロークスタックにOnCancelのコールバック関数を積む
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction (() => DoOnCancel());

			// FadeIn
			this.tweenPlayer.Play("FadeIn");

		}

		/// <summary>
		/// The slider first defaults to range 0..1 at value 1, which is what remains when there is
		/// no next level. Otherwise the range runs from the current level's exp to the next level's
		/// exp.
		/// </summary>
		private void SetGaugeValue(EnhancementCalculator enhancementCalculator)
		{
			var currentLevel = enhancementCalculator.Base.GetCurrentLevel ();
			var nextLevelOption = enhancementCalculator.Base.GetNextLevel ();

			this.expSlider.minValue = 0f;
			this.expSlider.maxValue = 1f;
			this.expSlider.value = 1f;

			// Each runs the body only when a next level exists, so at the top level the slider
			// stays full.
			nextLevelOption.Each(nextLevel => { 
				
				var exp = enhancementCalculator.Base.UserMonster.exp;
				this.expSlider.minValue = currentLevel.exp;
				this.expSlider.maxValue = nextLevel.exp;
				this.expSlider.value = exp;
				// Unity clamps the slider value to its range, so this reads back the clamped
				// current exp.
				var baseExpValue = this.expSlider.value;

				// The slider is set to the projected exp only so its fill rect anchors update, and
				// the estimate gauge copies them. It is then restored to the current value.
				// Example: current level 100, next level 200, exp 150, gain 80 gives min(230, 200)
				// = 200, so the estimate gauge is full and the slider is half.
				this.expSlider.value = Mathf.Min(exp + enhancementCalculator.GetTotalExp(), nextLevel.exp);
				var fillRect = this.expSlider.fillRect;
				this.estimateExpGauge.anchorMax = fillRect.anchorMax;
				this.expSlider.value = baseExpValue;
			});
		}

		#region Action

		public void OnOk ()
		{
			// Close runs before the callback.
			Close ();
			if (onOk != null) onOk ();
		}

		public void OnCancel ()
		{
			// The button path removes the first back-key action before cancelling; the back key
			// runs DoOnCancel directly.
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
			this.DoOnCancel ();
		}

		private void DoOnCancel ()
		{
			Close ();
			if (onCancel != null) onCancel ();
		}

		#endregion
	}

}
