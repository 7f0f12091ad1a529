/*
 * Builds a scrollable list of cells from a list of entities over several frames, then follows the
 * scroll position to tell subclasses which cells to load and unload. Render stops scroll
 * monitoring, stores the entities and restarts the render coroutine. That coroutine shows a load
 * indicator, clears old cells, instantiates one cell per entity and calls the virtual hooks along
 * the way. When all cells exist, it hides the indicator and starts two coroutines. One measures
 * the scroll change per frame. The other, every 0.1 seconds, computes a preload window and unload
 * bands around the index derived from the scroll value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common
{
    public class AnsyncLoadListController<E, T> : SelririxMonoBehaviour
    {
        public GameObject cellsContainerObject;
        public GameObject cellPrefab;
        public Scrollbar scrollbar;
        public ScrollRect scrollRect;

        public List<E> CellEntities { get; private set; }
        public List<T> CellControllers { get; private set; }
        public bool AllCellsLoaded { get; private set; }
        /// <summary>
        /// Number of cells created before a frame is yielded; with 20 and 50 entities, frames are
        /// yielded after cells 20 and 40. It must not be zero, because count % 0 throws.
        /// </summary>
        public int createCellPerOneFrame = 20;
        public int preLoadBeforeIndexSize = 20;
        public int preLoadAfterIndexSize = 20;
        public int unloadBeforeIndexSize = 120;
        public int unloadAfterIndexSize = 120;
        /// <summary>
        /// Preloading and unloading run only while the per-frame scroll change is below this value.
        /// </summary>
        public float preLoadActiveSpeedLimit = 0.01f;
        public float scrollbarMinSize = 0.2f;

        private int totalAddedCellCount = 0;
        private float scrollValue = 0;
        private float prevScrollValue = 0;
        private int scrollIndex = -1;
        private float scrollSpeed = 0;
        /// <summary>
        /// Sentinel that a real scroll index will not match, so the first monitoring pass after a
        /// render is not skipped.
        /// </summary>
        private int lastMonitorScrollIndex = -999;
        private Coroutine scrollMonitorCoroutine = null;
        private Coroutine scrollSpeedMonitorCoroutine = null;
        private Coroutine renderCoroutine = null;

        public void Start()
        {
            scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
        }

        /// <summary>
        /// Monitoring is stopped first so that no windows are computed against the old controllers;
        /// any render still in progress is restarted.
        /// </summary>
        public void Render(List<E> cellEntities)
        {
            StopScrollMonitoring();
            this.CellEntities = cellEntities;
            StartAnsyncRender();
        }

        private void StartAnsyncRender()
        {
            if (renderCoroutine != null)
            {
                StopCoroutine(renderCoroutine);
            }
            renderCoroutine = StartCoroutine(AnsyncRenderCoroutine());
        }

        private IEnumerator AnsyncRenderCoroutine()
        {
            GlobalMenuManager.Instance.ShowLoadIndicator(GetCustomIndicatorColor());
            yield return new WaitForEndOfFrame();

            // ToArray copies the list, so changes to the passed list during the yielded frames
            // don't affect this pass.
            var entities = CellEntities.ToArray();
            ClearCellsContainer();
            // 1.0 is the top of a vertical ScrollRect, so each render starts scrolled to the top.
            scrollRect.verticalNormalizedPosition = 1.0f;

            AllCellsLoaded = false;
            CellControllers = new List<T>(entities.Length);
            totalAddedCellCount = 0;

            var count = 0;
            var firstLoaded = false;
            foreach (var entity in entities)
            {
                var cell = (GameObject) Instantiate(cellPrefab);
                // T must be a component type on cellPrefab; the controller is added to
                // CellControllers in entity order, which matches the scroll indices.
                var controller = cell.GetComponent<T>();
                CellControllers.Add(controller);
                // OnCellCreated runs before the cell is parented to the container.
                OnCellCreated(entity, controller);
                cell.transform.SetParent(cellsContainerObject.transform, false);
                totalAddedCellCount++;

                if(!firstLoaded){
                    firstLoaded = true;
                    OnFirstCellLoaded();
                }

                count++;
                if (count % createCellPerOneFrame == 0){
                    yield return new WaitForEndOfFrame();
                } 
            }

            OnAfterAllCellAdded();

            AllCellsLoaded = true;
            GlobalMenuManager.Instance.HideLoadIndicator();

            OnAllCellLoaded();

            StartScrollMonitoring();
        }

        protected virtual void OnAfterAllCellAdded()
        {
        }

        protected virtual void OnCellCreated(E entity, T cellController)
        {
        }

        protected virtual void OnFirstCellLoaded()
        {
        }

        protected virtual void OnAllCellLoaded()
        {
        }

        protected virtual void OnCellPreLoad(T cellController)
        {
        }

        protected virtual void OnCellUnLoad(T cellController)
        {
        }

        protected virtual float GetScrollValue(Vector2 position)
        {
            return position.y;
        }

        protected virtual int GetScrollIndex()
        {
            // Maps the scroll value to an index counted from the top: with 100 cells, a value of
            // 1.0 gives 0, 0.25 gives 75 and 0 gives 100.
            return (int) (totalAddedCellCount - totalAddedCellCount*scrollValue);
        }

        private void OnScrollValueChanged(Vector2 position)
        {
            scrollValue = GetScrollValue(position);
            scrollIndex = GetScrollIndex();

            if (scrollbar != null){
                // Keeps the scrollbar handle at least scrollbarMinSize, so a long list doesn't
                // shrink it further.
                if (scrollbar.size < scrollbarMinSize){
                    scrollbar.size = scrollbarMinSize;
                }
            }
        }

        private void StartScrollMonitoring()
        {
            if (scrollMonitorCoroutine == null)
            {
                lastMonitorScrollIndex = -999;
                scrollMonitorCoroutine = StartCoroutine(ScrollMonitoringCoroutine());
            }

            if (scrollSpeedMonitorCoroutine == null)
            {
                scrollSpeedMonitorCoroutine = StartCoroutine(StartScrollSpeedMonitoringCoroutine());
            }
        }

        private IEnumerator ScrollMonitoringCoroutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.1f);
                if(AllCellsLoaded){
                    if (scrollIndex == lastMonitorScrollIndex) continue;
                    // With scrollIndex 75, 100 controllers and the default sizes: start 55, end
                    // 95, cleanBeforeStart 0 and cleanAfterEnd 100. Cells 55 to 94 are preloaded,
                    // and cells 0 to 54 and 95 to 99 are unloaded.
                    var start = Math.Min(Math.Max(scrollIndex - preLoadBeforeIndexSize, 0), CellControllers.Count);
                    var end = Math.Min(scrollIndex + preLoadAfterIndexSize, CellControllers.Count);
                    var cleanBeforeStart = Math.Min(Math.Max(scrollIndex - unloadBeforeIndexSize, 0), CellControllers.Count);
                    var cleanAfterEnd = Math.Min(scrollIndex + unloadAfterIndexSize, CellControllers.Count);
                    
                    // When scrolling is too fast, lastMonitorScrollIndex is left unchanged, so the
                    // same index is handled on a later pass once the speed drops.
                    if(scrollSpeed < preLoadActiveSpeedLimit){
                        try{
                            ApplicationSelririxMonoBehaviour<ReadMonsterIconManager>.Instance.Reset();
                            for (var i = start; i < end; i++){
                                OnCellPreLoad(CellControllers[i]);
                            }

                            // Recorded after the preload loop, so an out-of-range error during
                            // preloading leaves the index unrecorded, and the next pass retries
                            // it.
                            lastMonitorScrollIndex = scrollIndex;
                            for (var i = cleanBeforeStart; i < start; i++){
                                OnCellUnLoad(CellControllers[i]);
                            }

                            for (var i = end; i < cleanAfterEnd; i++){
                                OnCellUnLoad(CellControllers[i]);
                            }
                        }
                        catch (ArgumentOutOfRangeException ex)
                        {
                            // Only ArgumentOutOfRangeException is caught and logged so that the
                            // loop keeps running; any other exception ends this coroutine.
                            Debug.LogWarning("ex type: " + ex.GetType() + " trace: " + ex.StackTrace);     
                        }
                    }
                }
            }
        }

        private IEnumerator StartScrollSpeedMonitoringCoroutine()
        {
            while (true)
            {
                // The change in scroll value since the previous frame: moving from 0.50 to 0.48
                // gives 0.02, which is above the default 0.01 limit, so preloading pauses. Once
                // scrolling stops, the value falls to 0 on the next frame.
                scrollSpeed = Math.Abs(scrollValue - prevScrollValue);
                prevScrollValue = scrollValue;
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// The fields are nulled so that StartScrollMonitoring starts new coroutines after the next
        /// render.
        /// </summary>
        private void StopScrollMonitoring()
        {
            if (scrollMonitorCoroutine != null)
            {
                StopCoroutine(scrollMonitorCoroutine);
                scrollMonitorCoroutine = null;
            }

            if (scrollSpeedMonitorCoroutine != null)
            {
                StopCoroutine(scrollSpeedMonitorCoroutine);
                scrollSpeedMonitorCoroutine = null;
            }
        }

        private void ClearCellsContainer()
        {
            foreach (Transform n in cellsContainerObject.transform)
            {
                Destroy(n.gameObject);
            }
        }

        /// <summary>
        /// Black at 0.2 alpha, used as the tint of the load indicator.
        /// </summary>
        private Color GetCustomIndicatorColor(){
            return (new Color(){
                r = 0,
                g = 0,
                b = 0,
                a = 0.2f,
            });
        }
    }
}
