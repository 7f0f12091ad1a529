/*
 * Fills one row of the received-rewards list. It hides the top border on the first row, shows the
 * reward's item icon, and writes the reward name, adding an "x N" count only when more than one
 * was received.
 */
using UnityEngine;
using UnityEngine.UI;

using Selririx.Moefan.Managers;
using Selririx.Moefan.Controllers.PresentBox;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.Mission
{
	/// <summary>
	/// ミッション受け取り報酬リストセルコントローラ
	/// </summary>
	public class MissionRewardReceivedCellController : Framework.SelririxMonoBehaviour
	{
		[SerializeField]
		private Image TopBorderImage;

		[SerializeField]
		private ItemIconController rewardItemIconController;

		[SerializeField]
		private Text rewardText;

		public void Initialize(bool isTop, MissionReward reward)
		{
			// セルの上のボーダー表示 先頭の時は表示しない
			this.TopBorderImage.enabled = !isTop;

			// 報酬アイテムのアイコン表示
			this.rewardItemIconController.InitializeIcon(reward.ItemKind, reward.itemId);

			// 報酬アイテム名と個数表示
			if(reward.itemAmount > 1)
			{
				// Two spaces come before the x, so a reward named A with amount 3 shows "A  x 3".
				rewardText.text = StringExtensions.Formats("{0}  x {1}", reward.name, reward.itemAmount);
			}
			else
			{
				// Any amount of 1 or less shows the bare name, so zero or negative amounts also
				// show no count.
				rewardText.text = StringExtensions.Formats("{0}", reward.name);
			}
		}
	}
}
