/*
 * Runs the monster-picking panel of the dining screen. Initialize stores a callback, builds the
 * monster list once and fills it in dining filter mode. A tap on a cell, or an id found in memory
 * storage, sets MaybeSelectedUserMonsterId and then calls the callback. The callback takes no
 * arguments, so listeners read the chosen id from that property. Show and Hide slide the panel
 * along local X.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Dining
{
	public class DiningSelectMonsterController : SelririxMonoBehaviour
	{
		/* ------------------------------------------
		 * Constant strings
		 * ------------------------------------------ */
		[SerializeField] private string headerTitle = "モン娘の選択";

		public string HeaderTitle
		{
			get { return headerTitle; }
		}

		[SerializeField] private string headerDescription = "料理を食べるモン娘を選んで下さい。";

		public string HeaderDescription
		{
			get { return headerDescription; }
		}

		/* ------------------------------------------
		 * SerializeFields
		 * ------------------------------------------ */
		[SerializeField] GameObject userMonsterListPrefab;
		[SerializeField] private GameObject userMonsterListObject;
		

        /* ------------------------------------------
		 * privates
		 * ------------------------------------------ */
        private UserMonsterListController userMonsterListController;
        
        /// <summary>
        /// The panel hides at local X 3000. shownLocalPositionX is never assigned here, so Show
        /// uses 0.
        /// </summary>
        private float hiddenLocalPositionX = 3000f;
        private float shownLocalPositionX;
        
        private System.Action onSelectMonster;
        
		/* ------------------------------------------
		 * Reactive Properties
		 * ------------------------------------------ */
		public Option<long> MaybeSelectedUserMonsterId { get; private set; }
        
		/* ------------------------------------------
		 * UnityEvents
		 * ------------------------------------------ */
		private void Awake()
		{
			// Starts as None so readers see no selection until a monster is chosen.
			this.MaybeSelectedUserMonsterId = new None<long>();
		}
        
		/* ------------------------------------------
		 * Public methods
		 * ------------------------------------------ */
		public void Initialize(System.Action onSelectMonster)
		{
			this.onSelectMonster = onSelectMonster;
			
			if (this.userMonsterListController == null)
			{
				var userMonsterListObj = Instantiate(this.userMonsterListPrefab);
				// Passing false for worldPositionStays keeps the prefab's local layout under the
				// new parent.
				userMonsterListObj.transform.SetParent(this.userMonsterListObject.transform, false);
				this.userMonsterListController = userMonsterListObj.GetComponent<UserMonsterListController>();
				
				this.userMonsterListController.MarkableProtect = true;
				this.userMonsterListController.MarkableFavorite = true;
				this.userMonsterListController.DetailOperableEnable = true;
			}
			
			// The two empty actions fill callback slots this panel does not use; only OnCellTap
			// handles taps.
			this.userMonsterListController.Initialize(UserMonsterListController.FilterMode.Dining,
				() => {}, () => {}, this.OnCellTap);
			
			// This call comes after the callback is stored because a remembered id invokes
			// onSelectMonster at once.
			this.SelectMonsterFromMemory();
		}
        
        public void Reset()
        {
            // Unity also calls a method named Reset on a component in the editor. Before the list
            // exists, this method does nothing.
            if(this.userMonsterListController != null)
            {
                var scrollRect = this.userMonsterListController.GetComponentInChildren<UnityEngine.UI.ScrollRect>();
                // A normalized position of 1 scrolls the list to its top.
                scrollRect.verticalNormalizedPosition = 1;
                this.userMonsterListController.Reset();
            }
        }
        
		private void SelectMonsterFromMemory()
		{	
            Option<long> maybeEntranceId = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<long>(
                 MemoryStorageManager.StorageKey.UserMonsterIdForDining);
            maybeEntranceId.ForEach(id => this.SelectMonster(id));
		}

		private void SelectMonster(long selectedUserMonsterId)
		{
			this.MaybeSelectedUserMonsterId = new Some<long>(selectedUserMonsterId);
			// The property is set before the callback runs, so the callback already sees the new
			// id.
			this.onSelectMonster();
		}

		public void OnCellTap(UserMonsterCellController cellController)
		{
			this.SelectMonster(cellController.WrappedUserMonster.UserMonster.id);
		}
        
        public void Show()
        {
            this.SetLocalPositionX(this.shownLocalPositionX);
        }

        public void Hide()
        {
            this.SetLocalPositionX(this.hiddenLocalPositionX);
        }
	}
}
