/*
 * Builds the vertically swiped castle quest map. Initialize creates one panel per floor, gives
 * each its quests for the chosen level in priority order and a top, middle or bottom background,
 * and notes which panel holds the ready quest. InitializeSwiper then adds the panels to the
 * swiper, starts on that panel, and starts a loop that redraws the page indicator every half
 * second. Panels call LockSwipe and UnLockSwipe around their overlays, and the two share one
 * pending-unlock coroutine, so a late unlock cannot re-enable swiping while a new overlay is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Swipe;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.CastleQuest
{
    using Quest = Selririx.Moefan.Models.Entities.Quest;
    //====================================================================
    // カステルクエスト トップ パネルマネージャコントローラ
    //====================================================================
    public class CastleQuestPanelsController : SelririxMonoBehaviour
    {
        public VerticalSwiper verticalSwiper;
        public GameObject castleQuestPanelPrefab;

        public GameObject countAreaObject;

        public Sprite currentGachaSprite;
        public Sprite otherGachaSprite;

        private Canvas parentCanvas;
        
        private CastleQuestInfo castleQuestInfo;
        private int level;
        private List<CastleQuestPanelController> castleQuestPanelControllerList;

        private int readyQuestIndex;
        
        private Coroutine unLockSwipeCoroutine;

        private List<GameObject> countAreaGameObjects;
        
        public void Initialize(Canvas parentCanvas, CastleQuestInfo castleQuestInfo, int level, Action<Area, Quest> onSelect)
        {
            // The load indicator is shown and hidden only when it was not already up, so a caller
            // that opened it keeps control of closing it.
            var isAlreadyOpenIndicator = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.IsShowingLoadIndicator;

            if (!isAlreadyOpenIndicator)
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
            }

            this.parentCanvas = parentCanvas;
            this.castleQuestInfo = castleQuestInfo;
            this.level = level;
            this.castleQuestPanelControllerList = new List<CastleQuestPanelController>();
            
            // 配列内の要素を反転して逆順で表示させる
            castleQuestInfo.castleFloors.Reverse();

            var castleQuestTopBackgroundMiddle = SceneSelririxMonoBehaviour<SystemImageResourceManager>.Instance.ReadCastleQuestTopBackground(SystemImageResourceManager.CastleQuestTopBackgroundKind.NormalMiddle);
            var castleQuestTopBackgroundUpper = SceneSelririxMonoBehaviour<SystemImageResourceManager>.Instance.ReadCastleQuestTopBackground(SystemImageResourceManager.CastleQuestTopBackgroundKind.NormalUpper);
            var castleQuestTopBackgroundUnder = SceneSelririxMonoBehaviour<SystemImageResourceManager>.Instance.ReadCastleQuestTopBackground(SystemImageResourceManager.CastleQuestTopBackgroundKind.NormalUnder);

            // index counts panels from 1 in the reversed floor order. Reverse changes
            // castleQuestInfo.castleFloors itself, so other users of that object see the new
            // order. readyQuestIndex defaults to 1, so the swiper starts on the first panel when
            // no floor has a ready quest.
            var index = 1;
            this.readyQuestIndex = index;
            castleQuestInfo.castleFloors.ForEach(area =>
            {
                // Only quests on this floor and for the chosen level are kept, in ascending
                // priority, which is the order CastleQuestPanelController assigns to its button
                // slots.
                var quests = castleQuestInfo.castleFloorQuests
                    .Filter(q => q.areaId == area.id && q.level == level)
                    .OrderBy(quest => quest.priority).ToList();
                
                var obj = Instantiate(castleQuestPanelPrefab);
                obj.transform.SetParent(verticalSwiper.transform, false);

                var castleQuestPanelController = obj.GetComponent<CastleQuestPanelController>();
                
                Sprite panelSprite = null;
                // The last panel is checked first. With three floors the panels get Upper, Middle
                // and Under; with one floor the only panel gets Under.
                if (index == this.castleQuestInfo.castleFloors.Count)
                {
                    panelSprite = castleQuestTopBackgroundUnder;
                    
                }
                else if (index == 1)
                {
                    panelSprite = castleQuestTopBackgroundUpper;
                }
                else
                {
                    panelSprite = castleQuestTopBackgroundMiddle;
                }

                var hasReadyQuest = castleQuestPanelController.Initialize(
                    this.castleQuestInfo, 
                    this,
                    area, 
                    level, 
                    quests,
                    panelSprite,
                    onSelect);
                
                this.castleQuestPanelControllerList.Add(castleQuestPanelController);

                // A later floor that reports a ready quest overwrites an earlier one, and its
                // 1-based index becomes the swiper start.
                if (hasReadyQuest)
                {
                    this.readyQuestIndex = index;
                }

                index++;
            });

            this.InitializeSwiper();
            
            if (!isAlreadyOpenIndicator)
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
            }
        }
        
        private void InitializeSwiper()
        {
            // With no floors, nothing is added, the swiper is not initialized and the indicator
            // loop never starts.
            if (this.castleQuestPanelControllerList.IsEmpty())
            {
                return;
            }
            
            this.castleQuestPanelControllerList.ForEach(gachaDisplayGroupPanelController =>
            {
                var swiperCell = gachaDisplayGroupPanelController.GetComponent<SwiperCell>();
                verticalSwiper.AddChild(swiperCell);
            });

            this.verticalSwiper.canvas = this.parentCanvas;
            this.verticalSwiper.ControlEnabled = true;
            // The swiper is zero-based while readyQuestIndex is 1-based, so a ready quest on the
            // third panel gives a start and current value of 2.
            this.verticalSwiper.startValue = this.readyQuestIndex - 1;
            this.verticalSwiper.currentValue = this.readyQuestIndex - 1;
            this.verticalSwiper.boundingFriction = 0.001f;
            this.verticalSwiper.Initialize();

            StartCoroutine(CheckCurrentIndex());
        }
        
        public void LockSwipe()
        {
            // A pending delayed unlock is stopped first, so an unlock left from an earlier overlay
            // cannot re-enable swipe under the newly opened one.
            if (unLockSwipeCoroutine != null)
            {
                StopCoroutine(unLockSwipeCoroutine);
            }
            
            verticalSwiper.ControlEnabled = false;
        }

        public void UnLockSwipe()
        {
            // 要素を選択した後すぐにスワイプ操作されると、アニメーションが被ってしまうので、
            // 0.2秒だけ遅延してからロックを解除する
            unLockSwipeCoroutine = StartCoroutine(LazyUnLockSwipe());
        }

        /// <summary>
        /// The handle is cleared after unlocking, so LockSwipe only stops a coroutine that is still
        /// waiting.
        /// </summary>
        private IEnumerator LazyUnLockSwipe()
        {
            yield return new WaitForSeconds(0.2f);
            verticalSwiper.ControlEnabled = true;
            unLockSwipeCoroutine = null;
        }

        IEnumerator CheckCurrentIndex()
        {
            // Runs until the coroutine is stopped or the object is disabled, reading the swiper's
            // current index every 0.5 seconds.
            while(true)
            {
                this.UpdateCountArea();
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Swiperの状態を元にカウントを表示するエリアを更新する。
        /// </summary>
        private void UpdateCountArea()
        {
            var maxCount = verticalSwiper.MaxCount;
            var currentIndex = verticalSwiper.CurrentIndex;

            // まだCountを表示するエリアオブジェクトが生成されていなければ、生成する
            if (countAreaGameObjects == null)
            {
                countAreaGameObjects = new List<GameObject>();

                // Indicator objects are created once, sized by MaxCount on the first call. Later
                // calls only restyle that same set, so a later change in MaxCount is not
                // reflected.
                for (int i = 0; i < maxCount; i++)
                {
                    var obj = new GameObject();
                    obj.transform.SetParent(this.countAreaObject.transform, false);

                    var image = obj.AddComponent<Image>();

                    // Exactly one indicator, the one at the swiper's current index, gets the
                    // current sprite. If that index is out of range, none does.
                    if (i == currentIndex)
                    {
                        image.overrideSprite = this.currentGachaSprite;
                    }
                    else
                    {
                        image.overrideSprite = this.otherGachaSprite;
                    }

                    countAreaGameObjects.Add(obj);
                }
            }
            else
            {
                for (int i = 0; i < countAreaGameObjects.Count; i++)
                {
                    var obj = countAreaGameObjects[i];
                    var image = obj.GetComponent<Image>();

                    if (i == currentIndex)
                    {
                        image.overrideSprite = this.currentGachaSprite;
                    }
                    else
                    {
                        image.overrideSprite = this.otherGachaSprite;
                    }
                }
            }
        }
    }
}
