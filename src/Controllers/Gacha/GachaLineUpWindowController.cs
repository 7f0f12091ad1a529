/*
 * Shows a scrollable grid of monster cells for a given monster list, and loads cell images only
 * near the scroll position. Initialize sorts a copy of the list and builds the cells in a
 * coroutine, pausing for a frame every few dozen cells. Once every cell exists, it starts a
 * per-cell info update and two monitoring coroutines. OnScroll turns the scroll position into a
 * cell index that one monitor reads. The other monitor measures how fast that position changes, so
 * images load only when scrolling has nearly stopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Enums;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Services;
using Selririx.Moefan.Controllers.Common.GlobalMenu;

namespace Selririx.Moefan.Controllers.Gacha
{
    public class GachaLineUpWindowController : OverlayWindowContentController
    {
        public GameObject monsterCellGridObject;
        public GameObject gridCellPrefab;

        public Scrollbar scrollbar;
        public ScrollRect scrollRect;
		
		/// <summary>
		/// Holds the cells in sorted display order, not in the order of the list passed to
		/// Initialize. The scroll monitor indexes this list by scrollIndex.
		/// </summary>
		public List<UserMonsterCellController> Cells { get; private set; }
		public UserMonsterCellController CurrentCell { get; private set; }
		public bool AllCellsLoaded { get; private set; }
		
		private int totalCellCount;

		/// <summary>
		/// Set true only after every cell exists, and cleared by Reset, so the scroll monitor skips
		/// its work while Cells is being rebuilt.
		/// </summary>
		private bool initialized = false;
		
		private List<Monster> monsters;

		private MonsterParameterDao monsterParameterDao;

		private ConfigurationDao configurationDao;

		private Coroutine ansyncUpdateCellInfoCoroutine;

		private object lockObject = new object();

		/// <summary>
		/// Maps the vertical normalized position (1 at the top, 0 at the bottom) to a cell index
		/// counted from the top. With 200 cells, y = 0.75 gives 200 - 150 = 50, and y = 1 gives 0.
		/// </summary>
		public void OnScroll(Vector2 position){
			scrollValue = position.y;
			scrollIndex = (int)((float)totalCellCount - ((float)totalCellCount * scrollValue));
			// A handle smaller than 0.1 of the track is reset to 0.2, so it does not shrink
			// further on long lists.
			if(scrollbar != null){
				if(scrollbar.size < 0.1f){
					scrollbar.size = 0.2f;
				}
			}
		}

		private float scrollValue = 0f;
		private float prevScrollValue = 0f;
		/// <summary>
		/// Absolute change of scrollValue between consecutive frames. The monitor treats anything
		/// under 0.01 as stopped.
		/// </summary>
		private float scrollSpeed = 0f;
		private int scrollIndex = 0;
		private int loadPerFrame = 20;
		private int sortLoadPerFrame = 50;
		private int updateCellInfoPerFrame = 5;

		public Action onCloseListener;

		private Coroutine scrollMonitorCoroutine;
		private Coroutine scrollSpeedMonitorCoroutine;
		/// <summary>
		/// OnScroll cannot produce -999 from a position between 0 and 1, so the first monitor tick
		/// always runs.
		/// </summary>
		private int lastMonitorScrollIndex = -999;

		private void StartScrollMonitoring(){
			// Each coroutine starts only if it is not already running, so repeated calls do not
			// stack monitors.
			if(scrollMonitorCoroutine == null){
				lastMonitorScrollIndex = -999;
				scrollMonitorCoroutine = StartCoroutine(StartScrollMonitoringCoroutine());
			}
			if(scrollSpeedMonitorCoroutine == null){
				scrollSpeedMonitorCoroutine = StartCoroutine(StartScrollSpeedMonitoringCoroutine());
			}
		}

		private void StopScrollMonitoring(){
			if(scrollMonitorCoroutine != null){
				StopCoroutine(scrollMonitorCoroutine);
				scrollMonitorCoroutine = null;
			}
			if(scrollSpeedMonitorCoroutine != null){
				StopCoroutine(scrollSpeedMonitorCoroutine);
				scrollSpeedMonitorCoroutine = null;
			}
		}

		private IEnumerator StartScrollMonitoringCoroutine(){

			while(true){

				if(initialized){
					if(scrollIndex != lastMonitorScrollIndex){
						// The load window is 20 cells either side of scrollIndex, clamped to the
						// list. For example, scrollIndex 50 in 300 cells gives 30..69. Images in
						// the outer band up to 120 either side (0..29 and 70..169 here) are
						// hidden, and cells farther out are left as they are.
						int start = Math.Min(Math.Max((int)scrollIndex - 20, 0), monsters.Count);
						int end = Math.Min((int)scrollIndex + 20, monsters.Count);

						int cleanBeforeStart = Math.Min(Math.Max((int)scrollIndex - 120, 0), monsters.Count);
						int cleanAfterEnd = Math.Min((int)scrollIndex + 120, monsters.Count);

						// While scrolling is fast, nothing loads and lastMonitorScrollIndex keeps
						// its value, so the same index is handled once scrolling slows.
						if(scrollSpeed < 0.01f){
							try {
								for(int i = start; i < end; i ++){
									UserMonsterCellController cell = Cells[i];
									cell.SetImageActive(true);
									cell.LoadImage();
								}

								// The index is recorded only after the visible range has loaded,
								// so if that loop throws, the index is tried again on the next
								// tick.
								lastMonitorScrollIndex = scrollIndex;

								for(int i = cleanBeforeStart; i < start; i ++){
									Cells[i].SetImageActive(false);
								}
								for(int i = end; i < cleanAfterEnd; i ++){
									Cells[i].SetImageActive(false);
								}
							}catch(ArgumentOutOfRangeException ex) {
								Debug.LogWarning("ex type: " + ex.GetType().ToString() + " trace: " + ex.StackTrace);
							}
						}
					}
				}

				yield return new WaitForSeconds(0.1f);
			}
		}

		private IEnumerator StartScrollSpeedMonitoringCoroutine(){

			while(true){
				scrollSpeed = Math.Abs(scrollValue - prevScrollValue);
				prevScrollValue = scrollValue;
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Reads monsters and configurationDao, which the public Initialize sets, so that method
		/// must have been called first. Monitoring stops before the rebuild because the monitors
		/// index Cells.
		/// </summary>
		public void Reset(){
			initialized = false;
			StopScrollMonitoring();
			Initialize();
		}

		/// <summary>
		/// Cells are sorted from an array copy, so the caller's list keeps its order.
		/// </summary>
		public void Initialize(List<Monster> monsters){
			this.monsters = monsters;
			configurationDao = new ConfigurationDao();
			monsterParameterDao = new MonsterParameterDao(configurationDao);
			Initialize();
		}

		public void OnClose(){
			if(onCloseListener != null){
				onCloseListener();
			}
			Close();
		}

		private void Initialize(){
            scrollRect.verticalNormalizedPosition = 1f;
			totalCellCount = monsters.Count;
			CreateCellsToCurrentLayout(
				() => {OnFirstCellLoaded();},
				() => {
					// initialized is set before monitoring starts, so the first monitor tick
					// already acts.
					OnAllCellLoaded();
					initialized = true;
					StartScrollMonitoring();
				}
			);
		}

        private void OnFirstCellLoaded()
        {
        }

		private void OnAllCellLoaded(){
        }
		
		private void CreateCellsToCurrentLayout(Action onFirstCellLoaded, Action onAllLoaded) {
			StartCoroutine(CreateCellsToCurrentLayoutCoroutine(onFirstCellLoaded, onAllLoaded));
		}

		
		private IEnumerator CreateCellsToCurrentLayoutCoroutine(Action onFirstCellLoaded, Action onAllLoaded) {
			CurrentCell = null;
			int count = 0;
			
			if(Cells != null) {
				foreach(UserMonsterCellController cell in Cells) {
	                UnityEngine.Object.Destroy(cell.gameObject);
				}
            }
			

            Cells = new List<UserMonsterCellController>();

			Configuration.MonsterPlus[] mps = configurationDao.LoadOrException(null).monsterPluses.ToArray();
			var owned = new AlbumMonsterDao().SelectAll().Filter(a => a.isOwned).Map(a => a.monster.id);

			Monster[] sortedMonsters = monsters.ToArray();
			// Sorts by rank, highest first. An owned monster ranks 2^33 + displayOrder and any
			// other ranks by maxAttackPower, so owned ones lead while maxAttackPower stays below
			// 2^33. For example, an owned monster with displayOrder 3 (8589934595) comes before an
			// unowned one with attack 5000, and among owned monsters displayOrder 7 comes before
			// 3.
			Array.Sort(sortedMonsters, delegate(Monster left, Monster right) {
				
				
				
				long leftAllRank = left.maxAttackPower;
				long rightAllRank = right.maxAttackPower;
				
				
				if(owned.Contains(left.id)) {
					leftAllRank = ((long)1 << 33) + left.displayOrder;
				}
				
				if(owned.Contains(right.id)) {
					rightAllRank = ((long)1 << 33) + right.displayOrder;
				}
				
				if(leftAllRank < rightAllRank) {
					return 1;
				}else if(leftAllRank > rightAllRank) {
					return -1;
				}
				
				// On equal rank, the monster with more MonsterPlus entries for its id comes first.
				// After that, lower displayOrder comes first.
				int leftLeague = mps.Where(mp => mp.monsterId == left.id).Count();
				int rightLeague = mps.Where(mp => mp.monsterId == right.id).Count();
				
				if(leftLeague < rightLeague) {
					return 1;
				}else if(leftLeague > rightLeague) {
					return -1;
				}
				
				//GachaDaoまで遡った通し番号
				return left.displayOrder.CompareTo(right.displayOrder);
			});

            for(int i = 0; i < sortedMonsters.Length; i++){
                //ロードの優先順位に従って作成
                var monster = sortedMonsters[i];
                GameObject cellObj = Instantiate(gridCellPrefab) as GameObject;
				monsterCellGridObject.AppendChild(cellObj, false);
				// A cell is set up inactive and shown once its monster is set. Per the scroll
				// monitor, images are shown only near the scroll position.
				cellObj.SetActive(false);

                UserMonsterCellController cell = cellObj.GetComponent<UserMonsterCellController>();
                cell.SetMonster(monster, monsterParameterDao, UserMonsterCellController.LevelSetting.Min);
				cellObj.SetActive(true);
				
                Cells.Add(cell);

				count++;
				// Pauses for a frame after every 50 cells (sortLoadPerFrame), so a long list is
				// built over several frames.
				if(count % sortLoadPerFrame == 0){
					yield return new WaitForSeconds(0.0f);
				}
            }

			yield return new WaitForFixedUpdate();

			if(onFirstCellLoaded != null){
				onFirstCellLoaded();
			}

			// Every image is enabled here. The scroll monitor later hides those lying 20 to 120
			// cells from the scroll index.
			foreach (UserMonsterCellController cell in Cells) {

                cell.SetImageActive(true);
			}
			
			yield return new WaitForFixedUpdate();
			// Started but not awaited, so onAllLoaded can run before every cell's info has been
			// updated.
			AnsyncUpdateCellInfo();
			yield return new WaitForFixedUpdate();
			
			if(onAllLoaded != null){
				onAllLoaded();
			}
		}
		
		private void AnsyncUpdateCellInfo(){
			if(ansyncUpdateCellInfoCoroutine != null){
				StopCoroutine(ansyncUpdateCellInfoCoroutine);
			}
			ansyncUpdateCellInfoCoroutine = StartCoroutine(StartAnsyncUpdateCellInfoCoroutine());
		}
		
		/// <summary>
		/// Updates info and mark for 5 cells (updateCellInfoPerFrame) per frame.
		/// </summary>
		private IEnumerator StartAnsyncUpdateCellInfoCoroutine(){
			int count = 0;
			foreach(UserMonsterCellController cell in Cells){
				cell.UpdateInfo();
				cell.UpdateMark();
				count++;
				if(count % updateCellInfoPerFrame == 0){
					yield return new WaitForEndOfFrame();
				}
			}
		}
		
		private Color GetCustomIndicatorColor(){
			return new Color(){ r = 0f, g = 0f, b = 0f, a = 0.2f };
		}


	}
}
