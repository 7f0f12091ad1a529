/*
 * Shows one quest mission: a frame, a cleared mark, a reward icon chosen by the reward's item
 * kind, and the mission name with optional progress. Awake hides everything and creates the
 * ClearedQuestDao. SetMission stores the quest id and fills the display, and UnsetMission hides it
 * again. For names matching the "クエストを N 回クリア" pattern, the description appends the player's
 * stored clear count for that quest against N, read through the DAO.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Data.Api;

using System.Text.RegularExpressions;
using Selririx.Moefan.Controllers.Common;

namespace Selririx.Moefan.Controllers.TeamOrganization
{
    /// <summary>
    /// Missionの達成状況を表示するControllerです
    /// </summary>
    public class MissionCompleteController : SelririxMonoBehaviour
    {
        // Sprite 画像指定
        public Image clearFramesImage;
        /// <summary>
        /// The enabled state of this image is the only thing that marks a mission as cleared.
        /// </summary>
        public Image clearedImage;
        public Image treasureImage;
        public Sprite goldSprite;
        public Sprite stoneSprite;
        public Sprite gachaTicketSprite;
        public Sprite gachaPointSprite;
        public Sprite questPointSprite;
        public Sprite areaKeySprite;
        public Text description;
        public FoodCellController foodCellController;

        /// <summary>
        /// Set by SetMission before SetMissionDescription runs, because the clear-count lookup
        /// reads it.
        /// </summary>
        private long questId;
        private ClearedQuestDao clearedQuestDao;

        void Awake()
        {
            // The display is hidden before the DAO is created, so nothing shows until SetMission
            // is called.
            this.InitializeDisplay();
            clearedQuestDao = new ClearedQuestDao();
        }

        /// <summary>
        /// Missionの表示を初期化します。
        /// </summary>
        private void InitializeDisplay()
        {
            // Clearing the text and disabling all three images returns the view to its no-mission
            // state; UnsetMission reuses this method.
            this.description.text = string.Empty;
            // 初期の表示（Missionを表示していないとき）は枠を消す
            this.clearFramesImage.enabled = false;
            this.clearedImage.enabled = false;
            this.treasureImage.enabled = false;
        }

        /// <summary>
        /// 受け取ったmissionを表示します。
        /// </summary>
        public void SetMission(QuestMission questMission, long questId)
        {
            // Must be assigned before SetMissionDescription below, which looks up the clear count
            // by this id.
            this.questId = questId;
            Debug.Log("CALL SetMission");

            // 枠を表示する
            this.clearFramesImage.enabled = true;
            // 達成状況を表示する
            if (questMission.isCompleted)
            {
                this.clearedImage.enabled = true;
            }
            else
            {
                this.clearedImage.enabled = false;
            }
            // 報酬の種類に応じた画像を表示する
            QuestMissionReward reward = questMission.reward;
            this.treasureImage.enabled = true;  // 表示する
            // Clears any sprite left from an earlier mission, because the Food case sets no sprite
            // on this image.
            this.treasureImage.overrideSprite = null;

            // Some kinds use a sprite assigned on this component, while others load an icon by the
            // reward's item id.
            switch (reward.ItemKind)
            {
                case Models.Entities.Item.Kind.Gold:
                    this.treasureImage.overrideSprite = this.goldSprite;
                    break;
                case Models.Entities.Item.Kind.Stone:
                    this.treasureImage.overrideSprite = this.stoneSprite;
                    break;
                case Models.Entities.Item.Kind.GachaTicket:
                    this.treasureImage.overrideSprite = SceneSelririxMonoBehaviour<SystemImageResourceManager>.Instance.ReadGachaTicket(reward.itemId);
                    break;
                case Models.Entities.Item.Kind.GachaPoint:
                    this.treasureImage.overrideSprite = this.gachaPointSprite;
                    break;
                case Models.Entities.Item.Kind.QuestPoint:
                    this.treasureImage.overrideSprite = this.questPointSprite;
                    break;
                case Models.Entities.Item.Kind.Monster:
                    this.treasureImage.overrideSprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(reward.itemId);
                    break;
                case Models.Entities.Item.Kind.AreaKey:
                    this.treasureImage.overrideSprite = SceneSelririxMonoBehaviour<SystemImageResourceManager>.Instance.ReadAreaKey(reward.itemId);
                    break;
                case Models.Entities.Item.Kind.CurrencyItem:
                    this.treasureImage.overrideSprite = ApplicationSelririxMonoBehaviour<CurrencyItemResourceManager>.Instance.ReadIconImage(reward.itemId);
                    break;
                case Models.Entities.Item.Kind.Food:
                    // Food rewards are drawn by the food cell, and treasureImage stays enabled
                    // with no override sprite.
                    this.foodCellController.Initialize(reward.itemId);
                    break;
                default:
                    // Any reward kind not listed above throws, so a new item kind needs its own
                    // case here.
                    throw new InvalidOperationException();
            }

            // 完了達成数を表示
            SetMissionDescription(questMission);
        }

        /// <summary>
        /// missionを表示しないように設定します。
        /// </summary>
        public void UnsetMission()
        {
            this.InitializeDisplay();
        }

        /// <summary>
        /// Missionの名前を文字列検査して「達成回数」を付けて表示する
        /// </summary>
        /// <param name="questMission"></param>
        private void SetMissionDescription(QuestMission questMission)
        {
            // Example: for the name "クエストを3回クリア", the group captures "3"; the lazy \d+? still
            // captures every digit because "回" must follow.
            Match match = Regex.Match(questMission.name, "クエストを(?<questClearCount>\\d+?)回クリア");
            if (match.Success)
            {
                // 「X回クリア」でマッチングした時の処理
                // 「X回クリア」のXを取得し、数値に変換して取得
                long executedCount = 0;
                // .NET's \d also matches full-width digits, which int.Parse rejects, so the
                // capture goes through ConvertToHalfWidth first; a value beyond int range throws.
                int questClearCount = int.Parse(match.Groups["questClearCount"].Value.ConvertToHalfWidth());
                // そのクエストの実行回数を調べる。
                Option<ClearedQuest> containedQuest = clearedQuestDao.FindById(questId);
                if (containedQuest.IsDefined())
                {
                    executedCount = containedQuest.Get().completedCount; // 進捗
                }

                // Example: with a target of 3 and 1 clear, the text is the name plus "(1/3)"; the
                // name alone appears only when the mission is completed and at least 3 clears are
                // stored.
                if (questMission.isCompleted == false || executedCount < questClearCount)
                {
                    // 途中経過を表示する
                    this.description.text = questMission.name + "({0}/{1})".Formats(executedCount, questClearCount);
                }
                else
                {
                    // 完了している場合は名前のみ表示する
                    this.description.text = questMission.name;
                }
            }
            else
            {
                // それ以外はそのまま表示する
                this.description.text = questMission.name;
            }
        }
    }
}
