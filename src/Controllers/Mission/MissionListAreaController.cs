/*
 * Builds and drives a mission list screen in which tab buttons pick a loop kind, a toggle shows or
 * hides missions whose reward was already received, and receive buttons raise OnReceiveRewards
 * with result ids. Awake creates the services and two reactive properties seeded from saved user
 * config, and OnDestroy writes them back. Start wires clicks to those properties, and each change
 * re-toggles tabs and cells, rewinds the scroll and refreshes the info panel. Initialize fills the
 * list: it waits up to 20 seconds for mission data, then spawns cells across several frames.
 * Switching tabs does not rebuild cells; it only shows or hides those already spawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using Selririx.Framework;
using MissionSetLoopKind = Selririx.Moefan.Models.Entities.MissionSetLoop.MissionSetLoopKind;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Managers;
using UniRx;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Mission
{
    public class MissionListAreaController : SelririxMonoBehaviour
    {
        [SerializeField]
        private List<MissionListTabController> tabControllers;
        [SerializeField]
        private MissionListInfoController infoController;
        [SerializeField]
        private GameObject missionListContent;
        [SerializeField]
        private UnityEngine.UI.ScrollRect missionListScrollRect;
        [SerializeField]
        private GameObject missionListCellPrefab;
        [SerializeField]
        private MissionSetLoopKind defaultTabLoopKind;
        /// <summary>
        /// Number of cells spawned before InitializeMissionCellsCoroutine yields a frame. It is
        /// used as a modulo divisor, so it must be positive.
        /// </summary>
        [SerializeField]
        private int loadedCellsPerFrame = 5;

        /// <summary>
        /// Description of the tab whose LoopKind equals the current loop kind, or an empty string
        /// if no tab matches. It is assigned in Awake and stays null until then.
        /// </summary>
        public ReadOnlyReactiveProperty<string> CurrentTabLoopKindDescription;

        /// <summary>
        /// Holds cells of every loop kind in spawn order. A new list replaces it each time
        /// InitializeMissionCellsCoroutine starts.
        /// </summary>
        private List<MissionListCellController> cellControllers = new List<MissionListCellController>();

        /// <summary>
        /// ミッション報酬をすべて受け取るイベント { ミッションid }
        /// </summary>
        public event Action<List<long>> OnReceiveRewards = (userMissionResultIds) => { };

        private ReactiveProperty<MissionSetLoopKind> currentTabLoopKind;
        /// <summary>
        /// Persisted the same way as the tab: loaded in Awake and saved in OnDestroy.
        /// </summary>
        private ReactiveProperty<bool> isVisibleRewardReceivedMission;

        private MissionService missionService;
        private MissionReadService missionReadService;
        private UserMissionConfigService userMissionConfigService;

        #region override

        private void Awake()
        {
            missionService = new MissionService(new MissionSetLoopDao());
            userMissionConfigService = new UserMissionConfigService(new UserMissionConfigDao());
            // The read service takes both services above, so it has to be created after them.
            missionReadService = new MissionReadService(userMissionConfigService, missionService);

            // LoadTabLoopKind reads userMissionConfigService, so this must come after that service
            // is created.
            currentTabLoopKind = new ReactiveProperty<MissionSetLoopKind>(LoadTabLoopKind());
            isVisibleRewardReceivedMission = new ReactiveProperty<bool>(userMissionConfigService.LoadVisibleRewardReceivedMission());

            // DistinctUntilChanged drops repeated assignments of the same kind, so the description
            // lookup runs only on a real change.
            CurrentTabLoopKindDescription = currentTabLoopKind
                .DistinctUntilChanged()
                .Select(loopKind => tabControllers
                    .FindOption(t => t.LoopKind == loopKind)
                    .Map(t => t.MissionSetLoopKindDescription)
                    .GetOrElse(string.Empty))
                .ToReadOnlyReactiveProperty();
        }

        private void OnDestroy()
        {
            userMissionConfigService.SaveTabLoopKind(currentTabLoopKind.Value);
            userMissionConfigService.SaveVisibleRewardReceivedMission(isVisibleRewardReceivedMission.Value);
        }

        /// <summary>
        /// ReactiveProperty emits its current value on subscribe. The two property subscriptions
        /// below therefore run once immediately with the loaded values, acting on whatever cells
        /// exist at that moment.
        /// </summary>
        private void Start()
        {
            // MissionListTab
            tabControllers.ForEach(t => t.TabButton.OnClickAsObservable()
                .Where(_ => t.IsActive == false)
                .Subscribe(_ =>
                {
                    AudioManager.PlayForSE(SEKey.CommonPositiveTap);
                    // Clicks on the already active tab are filtered out above. Setting this value
                    // drives the currentTabLoopKind subscription below.
                    currentTabLoopKind.Value = t.LoopKind;
                }));

            // currentTabLoopKind
            currentTabLoopKind.DistinctUntilChanged()
                .Subscribe(loopKind =>
                {
                    TurnTabs(loopKind);
                    UpdateMissionListInfoAndCells(loopKind, isVisibleRewardReceivedMission.Value);
                });

            // isVisibleRewardReceivedMission
            isVisibleRewardReceivedMission.DistinctUntilChanged()
                .Subscribe(visible =>
                {
                    UpdateMissionListInfoAndCells(currentTabLoopKind.Value, visible);
                });

            // MissionViewRewardReceivedButton
            infoController.ViewRewardReceivedMissionButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    AudioManager.PlayForSE(SEKey.CommonPositiveTap);
                    // Each click flips the value, so DistinctUntilChanged lets every click
                    // through.
                    isVisibleRewardReceivedMission.Value = !isVisibleRewardReceivedMission.Value;
                });

            // MissionReceiveRewardAllButton
            infoController.ReceiveRewardAllButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    AudioManager.PlayForSE(SEKey.CommonPositiveTap);
                    ReceiveRewardAll(currentTabLoopKind.Value);
                });
        }

        #endregion override

        #region Load,Save

        private MissionSetLoopKind LoadTabLoopKind()
        {
            return userMissionConfigService.LoadTabLoopKindOrDefault(defaultTabLoopKind);
        }

        #endregion Load,Save

        private List<MissionListCellController> FilterCellsByLoopKind(MissionSetLoopKind loopKind)
        {
            // Returns all cells of the kind, including cells hidden by the received-reward filter.
            return cellControllers.Filter(c => c.LoopKind == loopKind);
        }

        /// <summary>
        /// ミッション報酬をすべて受け取るボタン押下
        /// </summary>
        private void ReceiveRewardAll(MissionSetLoopKind loopKind)
        {
            // Flattens the Result lists of all cells of this kind, keeps results that can still be
            // received and collects their ids. For example, cells holding [a receivable, b not]
            // and [c receivable] yield [a.id, c.id].
            List<long> userMissionResultIds =
                FilterCellsByLoopKind(loopKind).Map(c => c.MissionSetItem.Result).Flatten()
                    .Filter(result => result.CanReceiveReward)
                    .Map(result => StructUtil.Wrap(result.id));
            OnReceiveRewards(userMissionResultIds);
        }

        /// <summary>
        /// ミッション報酬を受け取る
        /// </summary>
        private void ReceiveReward(MissionSetItem missionSetItem)
        {
            List<long> resultIds = new List<long>();
            // Only the results of this one item are collected, unlike ReceiveRewardAll, which
            // covers the whole tab.
            missionSetItem.Result.Filter(result => result.CanReceiveReward)
                .ForEach(result => resultIds.Add(result.id));
            OnReceiveRewards(resultIds);
        }

        /// <summary>
        /// Cells are toggled first, then the scroll is reset to the top, then the counters are
        /// refreshed. The counters do not depend on which cells are visible.
        /// </summary>
        private void UpdateMissionListInfoAndCells(MissionSetLoopKind loopKind, bool isVisibleRewardReceivedMission)
        {
            TurnMissionCells(loopKind, isVisibleRewardReceivedMission);
            RewindMissionListScroll();
            SetMissionListInfo(loopKind, isVisibleRewardReceivedMission);
        }

        private void RewindMissionListScroll()
        {
            // A value of 1 is the top of a vertical ScrollRect.
            missionListScrollRect.verticalNormalizedPosition = 1f;
        }

        /// <summary>
        /// Ties each spawned cell's receive button to ReceiveReward for that cell's own item.
        /// </summary>
        private void SubscribeMissionCell(MissionListCellController controller)
        {
            // ReceiveButton
            controller.ReceiveButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    AudioManager.PlayForSE(SEKey.CommonPositiveTap);
                    ReceiveReward(controller.MissionSetItem);
                });
        }

        public void Initialize()
        {
            // The indicator stays up until the chained observable below emits, which happens once
            // the cells have finished spawning.
            GlobalMenuManager.Instance.ShowLoadIndicator();

            // First waits for the mission data or the timeout, then spawns the cells for the tab
            // and filter current at that moment. AddTo(this) ties the subscription's lifetime to
            // this component.
            Observable.FromCoroutine(IsMissionDownloadedOrTimeOutCoroutine)
                .SelectMany(()
                            => InitializeMissionCellsCoroutine(currentTabLoopKind.Value,
                                                              isVisibleRewardReceivedMission.Value))
                .Subscribe(_ => GlobalMenuManager.Instance.HideLoadIndicator())
                .AddTo(this);
        }

        private IEnumerator IsMissionDownloadedOrTimeOutCoroutine()
        {
            // Real time is used, so the 20-second cap ignores Time.timeScale.
            float startTime = Time.realtimeSinceStartup;
            while (true)
            {
                // The loop ends as soon as the read service no longer reports a reservation.
                if (!missionReadService.IsReserved())
                {
                    Debug.Log("IsMissionDownloadedOrTimeOutCoroutine: Mission is not reserved");
                    break;
                }

                var deltaTime = Time.realtimeSinceStartup - startTime;
                // After 20 seconds the wait gives up, and the cells are built from whatever
                // MissionService returns.
                if (deltaTime >= 20f)
                {
                    Debug.Log("IsMissionDownloadedOrTimeOutCoroutine: deltaTime is overflowed");
                    break;
                }

                // Polls every 0.1 seconds of scaled time.
                yield return new WaitForSeconds(0.1f);
            }
        }

        private void SetMissionListInfo(MissionSetLoopKind loopKind, bool isVisibleRewardReceivedMission)
        {
            List<MissionListCellController> cells = FilterCellsByLoopKind(loopKind);
            // The total counts every cell of the kind, hidden ones included. With 3 cells and 1
            // cleared, the panel reads 1/3.
            var missionTotal = cells.Count;
            var missionCleared = cells.Count(c => c.MissionSetItem.IsResultStatusCleared);
            // Enables the receive-all button when at least one cell of the kind has a reward to
            // collect.
            var canReceiveRewardAll = cells.Any(c => c.MissionSetItem.CanReceiveReward);
            infoController.SetInfo(missionTotal, missionCleared, canReceiveRewardAll, isVisibleRewardReceivedMission);
        }

        /// <summary>
        /// ミッションセルを描画ONにするかOFFにするか切り替える
        /// </summary>
        private void TurnMissionCells(MissionSetLoopKind loopKind, bool isVisibleRewardReceivedMission)
        {
            cellControllers.ForEach(c => TurnMissionCell(loopKind, isVisibleRewardReceivedMission, c));
        }

        private void TurnMissionCell(MissionSetLoopKind loopKind, bool isVisibleRewardReceivedMission,
                                     MissionListCellController cellController)
        {
            cellController.IsActive = CanTurnMissionCellOn(loopKind, isVisibleRewardReceivedMission, cellController);
        }

        private bool CanTurnMissionCellOn(MissionSetLoopKind loopKind, bool isVisibleRewardReceivedMission,
                                          MissionListCellController cellController)
        {
            if (cellController.LoopKind != loopKind) return false;
            // A received-reward cell of the selected kind is hidden only while the toggle is off.
            // A cell of another kind is hidden regardless of the toggle.
            if (!isVisibleRewardReceivedMission && cellController.MissionSetItem.IsResultStatusRewardReceived) return false;
            return true;
        }

        /// <summary>
        /// Misssion選択時の表示準備
        /// </summary>
        private IEnumerator InitializeMissionCellsCoroutine(MissionSetLoopKind loopKind,
                                                            bool isVisibleRewardReceivedMission)
        {
            // 子を削除
            foreach (Transform child in missionListContent.transform)
            {
                // Destroy is deferred until the end of the frame, so the old children remain
                // briefly while the list is reset right away.
                Destroy(child.gameObject);
            }
            cellControllers = new List<MissionListCellController>();

            // With the list now empty, this shows 0/0 and disables receive-all until new cells
            // arrive.
            SetMissionListInfo(loopKind, isVisibleRewardReceivedMission);

            // Waits a frame so the destroyed children are gone before new ones are added.
            yield return new WaitForEndOfFrame();

            int loadedCellsNum = 0;
            // A single timestamp is used for the whole load, so every loop is judged against the
            // same moment.
            DateTime now = DateTime.Now;
            List<MissionSetLoop> missionSetLoops = missionService.LoadOpenedMissionSetLoops(now);
            foreach (MissionSetLoop missionSetLoop in missionSetLoops)
            {
                List<MissionSetItem> missionSetItems = SortMissionSetItemsToView(missionSetLoop.missionSetItems);
                foreach (MissionSetItem missionSetItem in missionSetItems)
                {
                    GameObject g = InstantiateAsChild(missionListCellPrefab);
                    MissionListCellController c = g.GetComponent<MissionListCellController>();
                    c.Initialize(missionSetLoop.LoopKind, missionSetLoop.EndTime, missionSetItem);

                    SubscribeMissionCell(c);

                    // Visibility is set before the cell is parented, so a hidden cell never
                    // appears in the list.
                    TurnMissionCell(loopKind, isVisibleRewardReceivedMission, c);
                    // Passing false keeps the prefab's local layout instead of its world position.
                    c.gameObject.transform.SetParent(missionListContent.transform, false);
                    cellControllers.Add(c);

                    if (c.LoopKind == loopKind)
                    {
                        // Refreshing on each matching cell makes the counter climb as cells of the
                        // shown tab arrive.
                        SetMissionListInfo(loopKind, isVisibleRewardReceivedMission);
                    }

                    // With loadedCellsPerFrame at 5 and 12 items, the coroutine yields after the
                    // 5th and 10th cells.
                    if (++loadedCellsNum % loadedCellsPerFrame == 0)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
        }

        private List<MissionSetItem> SortMissionSetItemsToView(List<MissionSetItem> missionSetItems)
        {
            // Receivable items come first, then uncleared before cleared, then by displayOrder,
            // then by id. For example, a receivable item sorts above an uncleared one with a
            // smaller displayOrder.
            return missionSetItems
                .OrderByDescending(item => item.CanReceiveReward ? 1 : 0)
                .ThenBy(item => item.IsResultStatusCleared ? 1 : 0)
                .ThenBy(item => item.displayOrder)
                .ThenBy(item => item.id)
                .ToList();
        }

        private void TurnTabs(MissionSetLoopKind loopKind)
        {
            // Marks matching tabs active and all others inactive. Each tab redraws itself through
            // its own isActive subscription.
            tabControllers.ForEach(t => t.IsActive = (t.LoopKind == loopKind));
        }
    }
}
