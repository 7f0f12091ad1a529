/*
 * Overlay that lists claimed mission rewards. InitializeWithGroupingBy merges rewards that share
 * item kind and id, then Initialize creates one cell per merged reward under the content object.
 * Start makes both the back key and the close button close the overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UniRx;
using UniLinq;

using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Mission
{
	public class OverlayMissionRewardReceivedWindowController : OverlayWindowContentController
	{

		/// <summary>
		/// コンテンツ表示領域のGameObject
		/// </summary>
		[SerializeField]
		private GameObject rewardListContent;

		/// <summary>
		/// ミッション報酬受け取りセルPrefab
		/// </summary>
		[SerializeField]
		private GameObject missionRewardReceivedCellPrefab;

		/// <summary>
		/// 閉じるボタン
		/// </summary>
		[SerializeField]
		private Button closeButton;

		/// <summary>
		/// 報酬セルコントローラリスト
		/// </summary>
		private List<MissionRewardReceivedCellController> cellControllers = new List<MissionRewardReceivedCellController>();

		void Start()
		{
			// The back key closes the overlay. The close button below removes the first back-key
			// action itself before closing.
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => Close());

			this.closeButton.OnClickAsObservable().Subscribe(_ =>
			{
				// The negative-tap sound plays only on the button path, not on the back key.
				AudioManager.PlayForSE(SEKey.CommonNegativeTap);
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
				this.Close();
			});
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="rewards">ミッション報酬データのリスト</param>
		public void Initialize(List<MissionReward> rewards)
		{
			// Rewardのセルを動的に生成して流し込む
			CreateRewardCells(rewards);
		}

		private void CreateRewardCells(List<MissionReward> rewards)
		{
			// Only the first cell gets isTop true, so it alone hides its top border.
			bool isTop = true;
			rewards.ForEach(reward => {

				// アイテムセル生成
				var newCell = base.InstantiateAsChild(this.missionRewardReceivedCellPrefab);
				var rewardCellController = newCell.GetComponent<MissionRewardReceivedCellController>();

				// アイテムセル初期化
				rewardCellController.Initialize(isTop, reward);

				// セルをリストに追加
				newCell.transform.SetParent(this.rewardListContent.transform, false);
				this.cellControllers.Add(rewardCellController);

				// Every later cell shows its top border.
				isTop = false;
			});
		}

		/// <summary>
		/// 同じitemKindのitemIdを持つミッション報酬データを合算して報酬リストを作成するメソッド。
		/// </summary>
		/// <param name="rewards">ミッション報酬データのリスト</param>
		public void InitializeWithGroupingBy(List<MissionReward> rewards)
		{
			// Rewards are grouped on the pair of kind and id. For example, kind K id 5 with
			// amounts 2 and 3, plus kind K id 6 with amount 1, become two rewards with amounts 5
			// and 1. Each merged reward takes its name from the first reward in its group.
			var groupSumingRewards = rewards
				.GroupBy(reward => new { reward.itemKind, reward.itemId } )
				.Select(
					group => new MissionReward(
						group.First().name,
						group.Key.itemKind,
						group.Key.itemId,
						group.Sum(reward => reward.itemAmount)
					)
				).ToList();

			// Rewardのセルを動的に生成して流し込む
			this.Initialize(groupSumingRewards);
		}
	}
}
