/*
 * Builds one floor panel of the castle quest map. Initialize pairs each quest, already sorted by
 * the caller, with a pre-placed button, picks a Completed, Ready or Closed look from the quest's
 * state, and wires a click handler. Tapping a completed or ready quest locks the parent's swipe
 * and opens the execute-confirm overlay, whose submit or cancel unlocks it again. Any other quest
 * shows a not-yet-available dialog that unlocks on OK. The return value tells the parent whether
 * this floor holds the level's ready quest.
 */
using System;
using System.Collections.Generic;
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
    // カステルクエスト トップ パネルコントローラ
    //====================================================================
    public class CastleQuestPanelController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Fixed slots in display order: slot i shows quests[i], and the slot number i + 1 picks
        /// the sprite shape.
        /// </summary>
        public List<CastleQuestButtonController> questButtonControllers;

        public Sprite bossCompletedSprite;
        public Sprite bossReadySprite;
        public Sprite bossClosedSprite;
        
        public Sprite midCompletedSprite;
        public Sprite midReadySprite;
        public Sprite midClosedSprite;
        
        public Sprite normalCompletedSprite;
        public Sprite normalReadySprite;
        public Sprite normalClosedSprite;

        public Image panelImage;
        
        public GameObject castleQuestExecuteConfirmWindowPrefab;

        private CastleQuestInfo castleQuestInfo;
        private Area area;
        private int level;

        private enum QuestButtonKind
        {
            Completed,
            Ready,
            Closed
        }

        public bool Initialize(CastleQuestInfo castleQuestInfo, CastleQuestPanelsController castleQuestPanelsController, Area area, int level, List<Quest> quests, Sprite panelSprite, Action<Area, Quest> onSelect)
        {
            this.castleQuestInfo = castleQuestInfo;
            this.area = area;
            this.level = level;

            // Reassigned on every visible slot, so this starting value never reaches a button.
            var currentQuestButtonKind = QuestButtonKind.Ready;
            // At most one ready quest for the level, across all floors. Each quest here is matched
            // against it by id.
            var readyQuest = castleQuestInfo.FindReadyQuestByLevel(level);
            bool hasReadyQuest = false;

            for (int i = 0; i < questButtonControllers.Count; i++)
            {
                var questButtonController = questButtonControllers[i];

                // Slots past the end of the list are hidden. With 10 slots and 7 quests, slots 8
                // to 10 are hidden, and any quests beyond the slot count get no button.
                if (i >= quests.Count)
                {
                    questButtonController.SetInvisible();
                    continue;
                }
                
                questButtonController.SetVisible();
                var quest = quests[i];
                var completed = castleQuestInfo.IsCompleted(quest);
                
                // Completed wins over ready, so a quest that is both completed and the ready quest
                // shows as Completed and does not set hasReadyQuest.
                if (completed)
                {
                    currentQuestButtonKind = QuestButtonKind.Completed;
                }
                else if (readyQuest.IsDefined() && readyQuest.Get().id == quest.id)
                {
                    currentQuestButtonKind = QuestButtonKind.Ready;
                    hasReadyQuest = true;
                }
                else
                {
                    currentQuestButtonKind = QuestButtonKind.Closed;
                }

                // The state is checked again at tap time with the captured readyQuest, so the same
                // rule that chose the sprite decides whether the quest may be started.
                void OnClickMapCell(Quest q)
                {
                    if (castleQuestInfo.IsCompleted(q) || (readyQuest.IsDefined() && readyQuest.Get().id == q.id))
                    {
                        // Swipe is locked while the overlay is open. Both the submit callback and
                        // OnCancel unlock it, which keeps lock and unlock paired.
                        castleQuestPanelsController.LockSwipe();
                        var c = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<CastleQuestExecuteConfirmWindowController>(castleQuestExecuteConfirmWindowPrefab);
                        
                        void OnCancel()
                        {
                            castleQuestPanelsController.UnLockSwipe();
                        }
                        
                        c.Initialize(area, q, castleQuestInfo, () =>
                        {
                            castleQuestPanelsController.UnLockSwipe();
                            onSelect.Invoke(this.area, q);
                        }, OnCancel);
                    }
                    else
                    {
                        castleQuestPanelsController.LockSwipe();
                        void OnOk()
                        {
                            castleQuestPanelsController.UnLockSwipe();
                        }
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", "このクエストにはまだ挑戦できません。", OnOk);
                    }                    
                }

                // Closed quests hide their priority number. For example, the fifth quest, when
                // ready, gets midReadySprite and shows its priority.
                questButtonController.Initalize(GetSpriteByIndexAndKind(currentQuestButtonKind, i + 1), quest, currentQuestButtonKind != QuestButtonKind.Closed, OnClickMapCell);
            }
            
            panelImage.overrideSprite = panelSprite;

            return hasReadyQuest;
        }

        

        /// <summary>
        /// Slot 10 uses the boss sprites, slot 5 the mid sprites and every other slot the normal
        /// ones. The closing null is reached only by a kind outside the three enum values.
        /// </summary>
        private Sprite GetSpriteByIndexAndKind(QuestButtonKind kind, int index)
        {
            if (index == 10)
            {
                if (kind == QuestButtonKind.Completed)
                {
                    return bossCompletedSprite;    
                }
                if (kind == QuestButtonKind.Ready)
                {
                    return bossReadySprite;    
                }
                if (kind == QuestButtonKind.Closed)
                {
                    return bossClosedSprite;    
                }
            }
            else if (index == 5)
            {
                if (kind == QuestButtonKind.Completed)
                {
                    return midCompletedSprite;    
                }
                if (kind == QuestButtonKind.Ready)
                {
                    return midReadySprite;    
                }
                if (kind == QuestButtonKind.Closed)
                {
                    return midClosedSprite;    
                }
            }
            else
            {
                if (kind == QuestButtonKind.Completed)
                {
                    return normalCompletedSprite;    
                }
                if (kind == QuestButtonKind.Ready)
                {
                    return normalReadySprite;    
                }
                if (kind == QuestButtonKind.Closed)
                {
                    return normalClosedSprite;    
                }
            }

            return null;
        }
    }
}
