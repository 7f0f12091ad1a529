// Rewritten from its callers: the global menu's quest / monster / restaurant sub-menus and their scene jumps.
using UnityEngine;
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    /// <summary>
    /// サブコマンド（クエスト・モンスター・厨房のサブメニュー）コントローラ.
    /// </summary>
    public class SubCommandController : SelririxMonoBehaviour
    {
        /// <summary>サブコマンドとサブメニューの対応表.</summary>
        public SubCommandTable subCommandTable;

        /// <summary>姫チャレンジボタン.</summary>
        public GameObject castleQuestButtonGameObject;

        /// <summary>姫チャレンジのロック表示.</summary>
        public GameObject castleQuestLockGameObject;

        /// <summary>調理完了バッジ.</summary>
        public GameObject kitchenBadgeGameObject;

        /// <summary>サブメニューの項目を選んで閉じた時.</summary>
        public event Action onClose = () => { };

        /// <summary>開いているサブコマンド.</summary>
        private readonly HashSet<SubCommand> actives = new HashSet<SubCommand>();

        /// <summary>
        /// 初期化.
        /// </summary>
        private void Awake()
        {
            // Everything closes on start, so the open set is empty and no sub-menu shows.
            AllHide();
        }

        /// <summary>
        /// 開閉を切り替える.
        /// </summary>
        /// <returns>開いたら true.</returns>
        public bool Toggle(SubCommand subCommand)
        {
            // The result is read back after the change, so it reports the new state.
            SetActive(subCommand, !IsActive(subCommand));
            return IsActive(subCommand);
        }

        /// <summary>
        /// 開いているかどうか.
        /// </summary>
        public bool IsActive(SubCommand subCommand)
        {
            return actives.Contains(subCommand);
        }

        /// <summary>
        /// 全て閉じる. onClose は呼ばない（呼び出し側がグレーパネルを扱う）.
        /// </summary>
        public void AllHide()
        {
            // Every enum value is visited, even one with no entry in the table. SetActive then
            // just finds no match.
            foreach (SubCommand subCommand in Enum.GetValues(typeof(SubCommand)))
            {
                SetActive(subCommand, false);
            }
        }

        /// <summary>
        /// 姫チャレンジボタンの更新: 開催中なら表示し、魔王ランクが足りなければロック表示.
        /// </summary>
        public void UpdateCastleQuestButton()
        {
            var conf = new ConfigurationDao().LoadOrException();
            var level = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.currentLevel.level;
            // The button and the lock are set apart from each other. At level 9 with an open level
            // of 10, the button shows locked while the quest is active.
            castleQuestButtonGameObject.SetActive(conf.castleQuestActive);
            castleQuestLockGameObject.SetActive(level < conf.castleQuestOpenLevel);
        }

        /// <summary>
        /// 調理完了バッジの表示.
        /// </summary>
        public void SetKitchenCookingCompleted(bool completed)
        {
            kitchenBadgeGameObject.SetActive(completed);
        }

        /// <summary>メインクエスト.</summary>
        public void OnMainQuestButtonDown()
        {
            // The main and special jumps differ only in this memory storage flag: deleted here,
            // and set to true for special quests.
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Delete(MemoryStorageManager.StorageKey.SpecialQuestTransition);
            Load(SceneNames.QuestTop);
        }

        /// <summary>スペシャルクエスト.</summary>
        public void OnSpecialQuestButtonDown()
        {
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.SpecialQuestTransition, true);
            Load(SceneNames.QuestTop);
        }

        /// <summary>姫チャレンジ.</summary>
        public void OnCastleQuestButtonDown()
        {
            Load(SceneNames.CastleQuestTop);
        }

        /// <summary>モンスター一覧.</summary>
        public void OnMonsterListButtonDown()
        {
            Load(SceneNames.MonsterList);
        }

        /// <summary>強化.</summary>
        public void OnEnhancementButtonDown()
        {
            Load(SceneNames.EnhancementMonster);
        }

        /// <summary>進化.</summary>
        public void OnEvolutionButtonDown()
        {
            Load(SceneNames.EvolutionMonster);
        }

        /// <summary>ずかん.</summary>
        public void OnAlbumButtonDown()
        {
            Load(SceneNames.Album);
        }

        /// <summary>厨房.</summary>
        public void OnKitchenButtonDown()
        {
            Load(SceneNames.Kitchen);
        }

        /// <summary>魔界食堂.</summary>
        public void OnDiningButtonDown()
        {
            Load(SceneNames.Dining);
        }

        /// <summary>
        /// サブメニューを閉じてシーン遷移.
        /// </summary>
        private void Load(SceneNames sceneName)
        {
            // Menus are hidden first, then listeners hear onClose, and only then does the scene
            // load.
            AllHide();
            onClose();
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(sceneName);
        }

        /// <summary>
        /// 開閉状態と対応表のサブメニューの表示を揃える.
        /// </summary>
        private void SetActive(SubCommand subCommand, bool active)
        {
            // The open set is updated before the views, so IsActive already gives the new value.
            if (active)
            {
                actives.Add(subCommand);
            }
            else
            {
                actives.Remove(subCommand);
            }
            // Every table entry with this key is switched, so one command can drive several menu
            // objects.
            foreach (var pair in subCommandTable.GetList())
            {
                if (pair.Key == subCommand)
                {
                    pair.Value.SetActive(active);
                }
            }
        }
    }
}
