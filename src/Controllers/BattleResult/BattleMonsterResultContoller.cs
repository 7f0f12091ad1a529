/*
 * Shows the experience gain after a quest. Initialize builds one label for each of the current
 * user's monsters by pairing the before and after lists by index. LevelUp starts every label and a
 * coroutine that drops finished labels each frame until none remain. A tap or SkipLevelUp stops
 * that coroutine and skips the labels. Both paths end in FinishLevelUp, which invokes the
 * callback, stops the looping sound effect and marks the level-up finished.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Services;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Views;

namespace Selririx.Moefan.Controllers.BattleResult
{
	public class BattleMonsterResultContoller : SelririxMonoBehaviour
	{
		public GameObject characterAreaObject;
		public GameObject characterLabelPrefab;

		private List<BattleMonsterResultLabelContoller> battleResultCharacterContollers;

		private Coroutine levelUpProgress;
		private Action levelUpFinishedCallback;
		private bool isLevelUpFinished;

		public void Initialize(QuestFinishResult questFinishResult)
		{
			ConfigurationDao configurationDao = new ConfigurationDao();
			MonsterParameterDao monsterParameterDao = new MonsterParameterDao(configurationDao);

			User currentUser = UserDataManager.Instance.CurrentUser;

			this.battleResultCharacterContollers = new List<BattleMonsterResultLabelContoller>();

			List<UserMonster> beforeUserMonsters = questFinishResult.beforeUserMonsters;
			List<UserMonster> afterUserMonsters = questFinishResult.afterUserMonsters;

			// afterUserMonsters is read at the same index, so both lists must share their order,
			// and the after list must be at least as long. Only entries whose after-state belongs
			// to the current user get a label.
			beforeUserMonsters.ZipWithIndex().ForEach((t) => {
				UserMonster userMonster1 = t.Item1;
				Int32 index = t.Item2;
				UserMonster userMonster2 = afterUserMonsters[index];

				if (userMonster2.userId == currentUser.id)
				{
					GameObject labelObject = GameObject.Instantiate(characterLabelPrefab) as GameObject;
					labelObject.transform.SetParent(characterAreaObject.transform, false);

					BattleMonsterResultLabelContoller battleResultCharacterContoller = labelObject.GetComponent<BattleMonsterResultLabelContoller>();
					// The parameter is looked up from the before entry's monster and shared by
					// both wrappers.
					MonsterParameter monsterParameter = monsterParameterDao.FindBy(userMonster1.monster).GetOrException(null);

					battleResultCharacterContoller.Initialize(
						new WrappedUserMonster(userMonster1, monsterParameter),
						new WrappedUserMonster(userMonster2, monsterParameter)
					);

					battleResultCharacterContollers.Add(battleResultCharacterContoller);
				}
			});
		}

		public void LevelUp(Action callback = null)
		{
			levelUpFinishedCallback = callback;
			isLevelUpFinished = false;

			battleResultCharacterContollers.ForEach((l) => { l.Progress(); });
			levelUpProgress = StartCoroutine(LevelUpProcess());
		}

		public void OnMouseDown()
		{
			// A tap during the count-up skips it. Once it has finished, taps do nothing.
			if (isLevelUpFinished) {} else { SkipLevelUp (); }
		}

		/// <summary>
		/// The flag is set even when no coroutine is running. The labels are skipped, and
		/// FinishLevelUp is called, only while levelUpProgress is non-null.
		/// </summary>
		public void SkipLevelUp()
		{
			isLevelUpFinished = true;
			if (levelUpProgress != null) {
				StopCoroutine(levelUpProgress);
				levelUpProgress = null;

				battleResultCharacterContollers.ForEach((l) => { l.Skip(); });
				FinishLevelUp();
			}
		}

		/// <summary>
		/// Starts the looping count-up sound, which FinishLevelUp stops. Each pass keeps only the
		/// unfinished labels, computed before the frame wait and stored after it, so the field ends
		/// up empty. An initially empty list finishes at once.
		/// </summary>
		IEnumerator LevelUpProcess()
		{
			AudioManager.PlayForLoopSE(AudioResourceManager.Instance.ReadSE(SEKey.BattleResultCountUpExp));
			for (; battleResultCharacterContollers.NonEmpty(); )
			{
				List<BattleMonsterResultLabelContoller> result = battleResultCharacterContollers.Filter((l) => { return !l.IsFinish; });

				yield return new WaitForEndOfFrame();

				battleResultCharacterContollers = result;
			}
			FinishLevelUp();
		}

		private void FinishLevelUp()
		{
			if (levelUpFinishedCallback != null) {
				levelUpFinishedCallback();
			}
			AudioManager.StopLoopedSE(false);
			isLevelUpFinished = true;
		}
	}
}
