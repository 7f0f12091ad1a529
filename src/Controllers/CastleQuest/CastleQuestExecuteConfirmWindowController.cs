/*
 * Confirmation overlay shown before starting a castle quest. Initialize shows the quest-point cost
 * after area overrides and fills a row with the monsters listed for the quest's last battle. The
 * buttons then call either the submit listener or the close listener before closing the overlay.
 * The cost follows the area's override rules, evaluated for the current user's level at a time
 * read from memory storage.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.CastleQuest
{
    using Quest = Selririx.Moefan.Models.Entities.Quest;
    //====================================================================
    // カステルクエスト 実行確認オーバーレイ
    //====================================================================
    public class CastleQuestExecuteConfirmWindowController: OverlayWindowContentController
    {
        public GameObject encountMonsterCellPrefab;
        public GameObject encountMonsterCellAreaObject;
        public Text reduceQuestPointText;

        private Action onSubmitListener;

        private Action onCloseListener;

        public void Initialize(Area area, Quest quest, CastleQuestInfo castleQuestInfo, Action onSubmitListener, Action onCloseListener)
        {
            this.onSubmitListener = onSubmitListener;
            this.onCloseListener = onCloseListener;

            // The override time is read from memory storage, not the clock. Both the cost and the
            // red-text check below use this same value, so they agree.
            var nowForOverride = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance
                .Load<DateTime>(MemoryStorageManager.StorageKey.NowForAreaQuestPointOverride).Get();

            int userLevel = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.currentLevel.level;
            var overriddenQuestPoint = area.GetOverriddenQuestPoint(userLevel, quest.questPoint, nowForOverride);

            reduceQuestPointText.text = StringExtensions.Formats("【消費魔力: {0}】", overriddenQuestPoint);

            // Red text marks that an override rate is in effect for this user level and time.
            if (area.HasOverriddenQuestPointRate(userLevel, nowForOverride))
            {
                reduceQuestPointText.color = Color.red;
            }

            // Only monster ids listed for this quest's last battle are shown. Ids not found in
            // castleFloorQuestMonsters are skipped and get no cell.
            var containerLastBattleQuestMonster = castleQuestInfo.castleFloorLastBattleQuestMonsters
                .Find(l => l.questId == quest.id);

            if (containerLastBattleQuestMonster != null)
            {
                containerLastBattleQuestMonster.monsterIds.ForEach(l =>
                {
                    
                    var monster = castleQuestInfo.castleFloorQuestMonsters.Find(ll => ll.id == l);
                    
                    if (monster != null)
                    {
                        var cell = Instantiate(encountMonsterCellPrefab);
                        // Unityの仕様でRecTransform内はScaleが1固定になる
                        cell.transform.SetParent(encountMonsterCellAreaObject.transform, false);
                        
                        var controller = cell.GetComponent<CastleQuestEncountMonsterCellController>();
                        controller.Initialize(new Some<Monster>(monster));
                    }
                });
            }
            else
            {
                // With no last-battle entry for the quest, one cell is added but never
                // initialized, so it keeps the prefab's default appearance.
                var cell = Instantiate(encountMonsterCellPrefab);
                // Unityの仕様でRecTransform内はScaleが1固定になる
                cell.transform.SetParent(encountMonsterCellAreaObject.transform, false);
            }
        }

        public void OnTapSubmit()
        {
            this.onSubmitListener.Invoke();
            this.Close();
        }

        public void OnTapCancel()
        {
            this.onCloseListener.Invoke();
            this.Close();
        }

        /// <summary>
        /// Takes the same path as cancel: the close listener runs, so a caller's cleanup, such as
        /// unlocking the swipe, happens however the overlay is dismissed.
        /// </summary>
        public void OnClose()
        {
            this.onCloseListener.Invoke();
            this.Close();
        }
    }
}
