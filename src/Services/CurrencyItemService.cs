/*
 * Keeps the owned currency items, and the id of the currency currently used for selling, in step
 * with the server, and answers count queries from the two DAOs. ReserveUpdate sets a flag in
 * memory storage. Update pops that flag and calls ForceUpdate only when it was set; otherwise it
 * calls onSuccess at once. ForceUpdate saves the sell-currency id and the owned items from one
 * response. Count getters return 0 when data is missing, and the displayable variants cap the
 * count at GlobalSetting.DisplayableCurrencyItemCountMax.
 */
using System;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Services {
	public class CurrencyItemService {
		OwnedCurrencyItemDao ownedCurrencyItemDao;
		SellCurrencyItemIdDao sellCurrencyItemIdDao;
		
		public CurrencyItemService(OwnedCurrencyItemDao ownedCurrencyItemDao, SellCurrencyItemIdDao sellCurrencyItemIdDao) {
			this.ownedCurrencyItemDao   = ownedCurrencyItemDao;
			this.sellCurrencyItemIdDao = sellCurrencyItemIdDao;
		}
		
		
		
		// データの更新が必要であることを予約する
		public void ReserveUpdate() {
			MemoryStorageManager.Instance.Save(
				MemoryStorageManager.StorageKey.CurrencyItemReserveUpdate, true);
		}
		
		// データの更新をする
		public void Update(Action onSuccess) {
			
			// The flag is popped, so a later Update with no new ReserveUpdate goes straight to
			// onSuccess.
			var mustUpdateOption = MemoryStorageManager.Instance.PopLoad<bool>(
				MemoryStorageManager.StorageKey.CurrencyItemReserveUpdate);
			
			if(mustUpdateOption.IsDefined() && mustUpdateOption.Get()) {
				// The indicator is shown before ForceUpdate. ForceUpdate then finds it already
				// showing and leaves hiding it to the callbacks below.
				GlobalMenuManager.Instance.ShowLoadIndicator();
				ForceUpdate(
					() => {
						GlobalMenuManager.Instance.HideLoadIndicator();
						onSuccess();
					},
					() => { // onFailure
						// On failure nothing calls onSuccess. The indicator is hidden and the
						// Title scene loaded only from the dialog's callback.
						var message = "情報の更新に失敗しました。タイトルに戻ります。";
						GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", message, () => {
							GlobalMenuManager.Instance.HideLoadIndicator();
							SceneManager.Instance.Load(SceneNames.Title);
						});
					}
				);
			} else {
				onSuccess();
			}
		}


		public void ForceUpdate(Action onSuccess, Action onFailure) {
			// Only an indicator this call showed is hidden in its handlers, so a caller such as
			// Update that showed its own keeps control of it.
			var alreadyShowLoadingIndicator = GlobalMenuManager.Instance.IsShowingLoadIndicator;
			if(!alreadyShowLoadingIndicator){
				GlobalMenuManager.Instance.ShowLoadIndicator();
			}
			
			var currencyItemApiRequest = new GetOwnedCurrencyItemApiRequest();
			var apiRequestHandlerBasic = new ApiRequestHandlerBasic<GetOwnedCurrencyItemApiFormat>(
				response => {
					
					if(!alreadyShowLoadingIndicator){
						GlobalMenuManager.Instance.HideLoadIndicator();
					}

					var apiDataSimple = response.GetApiResponse().Data;

					// The sell-currency id is wrapped in its own record and saved before the owned
					// items. onSuccess runs only after both saves.
					var sellCurrencyItemId = new SellCurrencyItemId();
					sellCurrencyItemId.currentSellCurrencyItemId = apiDataSimple.currentSellCurrencyItemId;
					sellCurrencyItemIdDao.Save(sellCurrencyItemId);
					ownedCurrencyItemDao.Save(apiDataSimple.entry);
					onSuccess();
				}, 
				
				response => {
					if(!alreadyShowLoadingIndicator){
						GlobalMenuManager.Instance.HideLoadIndicator();
					}
					onFailure();
					// The failure handler returns true after calling onFailure.
					return true;
				},
				
				null,
				null
			);
			apiRequestHandlerBasic.EnableSinglePopup = true;
			currencyItemApiRequest.ApiRequestHandler = apiRequestHandlerBasic;
			currencyItemApiRequest.Send();
		}
		
		// 所持している売る用通貨の所持数
		public long GetCurrentSellCurrencyItemCount() {
			// 所持している売用通貨idを取得
			var option = sellCurrencyItemIdDao.Load();
			if(option.IsDefined()) {
				var currentSellCurrencyItemId = option.Get().currentSellCurrencyItemId;
				return GetCurrentCurrencyItemCountById(currentSellCurrencyItemId);
			}
			// With no saved sell-currency id the result is 0, and no item lookup is made.
			return 0L;
		}
		
		public long GetDisplayableCurrentSellCurrencyItemCount() {
			// The count is clipped for display. If the cap were 999 and 1500 were owned, this
			// would return 999, while GetCurrentSellCurrencyItemCount still returns 1500.
			return System.Math.Min(GlobalSetting.DisplayableCurrencyItemCountMax, GetCurrentSellCurrencyItemCount());
		}
		
		public Option<OwnedCurrencyItem> FindByCurrencyItemId(long currencyItemId) {
			// The lookup matches on the item's id field against the currency item id.
			return ownedCurrencyItemDao.Find(l => l.id == currencyItemId);
		}
		
		public long GetCurrentCurrencyItemCountById(long id) {
			var option = FindByCurrencyItemId(id);
			if(option.IsDefined()) {
				return option.Get().itemCount;
			}
			// An id with no owned record gives 0 rather than an error.
			return 0L;
		}
		
		public long GetDisplayableCurrentCurrencyItemCountById(long id) {
			// This is the same cap as the sell-currency variant, applied to any id.
			return System.Math.Min(GlobalSetting.DisplayableCurrencyItemCountMax, GetCurrentCurrencyItemCountById(id));
		}

		public void SaveByUserPresentReceiveResult(List<UserPresentReceiveResult.Result> results) {
			ownedCurrencyItemDao.SavebyUserPresentReceiveResult(results);
		}	

		public void SaveByGotCurrencyItem(GotCurrencyItem gotCurrencyItem) {
			ownedCurrencyItemDao.SaveByGotCurrencyItem(gotCurrencyItem);
		}
		
		public void SaveByGotCurrencyItems(List<GotCurrencyItem> gotCurrencyItems) {
			ownedCurrencyItemDao.SaveByGotCurrencyItems(gotCurrencyItems);
		}

	}

}
