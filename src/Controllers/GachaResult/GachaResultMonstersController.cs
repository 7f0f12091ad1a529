/*
 * Builds and plays the gacha result grid. Initialize creates one result cell and one paired dummy
 * cell per drawn monster, in draw order, and may pick one new rarity-5 monster to show a
 * transformation. FadeIn fades the cells in on a short stagger. Open opens them one after another,
 * each waiting for the previous one to finish. When a cell reports a first-time monster, FirstGet
 * plays the monster-get direction and resumes that cell when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterGet;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;

namespace Selririx.Moefan.Controllers.GachaResult {
	public class GachaResultMonstersController : SelririxMonoBehaviour {

		public GameObject cellContainer;
		public GameObject dummyCellContainer;
		public GameObject gachaResultMonsterCellPrefab;
		public GameObject gachaResultDummyMonsterCellPrefab;
		public GameObject monsterGetDirectorPrefab;
		public BasicTweenPlayer dummyBackgroundTweenPlayer;

		private GachaDrawResult result;
		private List<GachaResultMonsterCellController> cellControllers;

		private MonsterParameterDao monsterParameterDao;

		private LotteryService lotteryService;
		private Configuration configuration;

		public void Initialize(LotteryService lotteryService, ConfigurationDao configurationDao, Configuration configuration, GachaDrawResult result) {
			this.lotteryService = lotteryService;
			this.configuration = configuration;

			this.monsterParameterDao = new MonsterParameterDao(configurationDao);
			this.result = result;

			InitializeCells();
		}

		private void InitializeCells() {

			// Cells from an earlier Initialize are destroyed before the new list is built.
			ClearCellContainer();
			ClearDummyCellContainer();

			this.cellControllers = new List<GachaResultMonsterCellController>();

			var goldRare3s = new List<GachaResultMonsterCellController>();

			foreach (var gotUserMonster in result.gotUserMonsters) {
				var cellController = CreateResultMonsterCell(gotUserMonster);
				this.cellControllers.Add(cellController);

				var userMonster = gotUserMonster.monster;
				// ゴールドレア5の場合は形態変化のくじを引く
				if (gotUserMonster.isFirst && userMonster.monster.rarity >= 5) {
					goldRare3s.Add(cellController);
				}
			}

			if (goldRare3s.Count > 0) {
				// Two draws decide the transform. The first decides whether any happens, passing
				// transformNewRare5 against 10000. The second picks one candidate, each lot having
				// the same weight 1. At most one cell transforms.
				var doTransform = lotteryService.IsWin(configuration.gachaDirectionSetting.result.transformNewRare5, 10000);
				if (doTransform) {
					var lots = new List<LotteryService.Lot<GachaResultMonsterCellController>>();
					for (var i = 0; i < goldRare3s.Count; i++) {
						var goldRare3 = goldRare3s[i];

						var lot = new LotteryService.Lot<GachaResultMonsterCellController>(goldRare3, 1);

						lots.Add(lot);
					}
					var transformed = lotteryService.Draw(lots);

					// A further IsWin with 5000 against 10000 chooses whether the chosen cell
					// first shows rarity 3 or rarity 4.
					if (lotteryService.IsWin(5000, 10000)) {
						transformed.Item.SetTransform(3);
					}
					else {
						transformed.Item.SetTransform(4);
					}
				}
			}
		}

		private void ClearCellContainer() {
			foreach (Transform child in this.cellContainer.transform) {
				Destroy(child.gameObject);
			}
		}

		private void ClearDummyCellContainer() {
			foreach (Transform child in this.dummyCellContainer.transform) {
				Destroy(child.gameObject);
			}
		}

		private GachaResultMonsterCellController CreateResultMonsterCell(GotUserMonster gotUserMonster) {
			var obj = GameObject.Instantiate(this.gachaResultMonsterCellPrefab) as GameObject;
			cellContainer.AppendChild(obj, false);
			var controller = obj.GetComponent<GachaResultMonsterCellController>();

			var userMonster = gotUserMonster.monster;
			var monsterParameter = monsterParameterDao.FindBy(userMonster).GetOrException();
			var wrappedMonster = new WrappedUserMonster(userMonster, monsterParameter);

			var dummyCellObj = GameObject.Instantiate(this.gachaResultDummyMonsterCellPrefab) as GameObject;
			dummyCellContainer.AppendChild(dummyCellObj, false);
			var dummyCellController = dummyCellObj.GetComponent<GachaResultDummyMonsterCellController>();

			// Each result cell gets its own dummy cell, but all of them share the one
			// dummyBackgroundTweenPlayer.
			controller.Initialize(wrappedMonster
				, gotUserMonster.isFirst
				, dummyCellController
				, this.dummyBackgroundTweenPlayer);

			return controller;
		}

		public void FadeIn(Action callback) {
			StartCoroutine(FadeInCoroutine(callback));
		}

		private IEnumerator FadeInCoroutine(Action callback) {
			// Fades are only started 0.05 s apart and are not awaited. With 10 cells the callback
			// comes about 0.5 s in, possibly before the last fade ends.
			foreach (var controller in this.cellControllers) {
				controller.FadeIn();
				yield return new WaitForSeconds(0.05f);
			}

			callback();
		}

		public void Open(Action callback) {
			StartCoroutine(OpenCoroutine(callback));
		}

		private IEnumerator OpenCoroutine(Action callback) {
			var wait = true;

			// wait is reset for each cell and cleared by that cell's onFinish, so the next cell
			// opens only after the current one, including any monster-get screen, is done. The
			// lambda captures the loop's controller, which C# scopes per iteration, so FirstGet
			// gets the cell that asked.
			foreach (var controller in cellControllers) {
				wait = true;
				controller.Open(() => {
					FirstGet(controller);
				}, () => {
					wait = false;
				});

				while (wait) {
					yield return new WaitForEndOfFrame();
				}
			}

			callback();
		}

		private void FirstGet(GachaResultMonsterCellController cellController) {
			
			// The global menu fades out over 0.3 s before the direction object is created. When
			// Render completes, the object is destroyed and Continue lets that cell's open finish.
			GlobalMenuManager.Instance.FadeOut(0.3f, () => {
				var monsterGetDirectorObject = Instantiate(this.monsterGetDirectorPrefab) as GameObject;
				var monsterGetController = monsterGetDirectorObject.GetComponent<MonsterGetDirectionController>();
				monsterGetController.Initialize(cellController.UserMonster, true, false);
				monsterGetController.Render(() => {
					Destroy(monsterGetDirectorObject);
					cellController.Continue();
				});
			});
		}
		
	}
}
