/*
 * Fetches castle quest info, saves it through the DAO, records the save time in memory storage and
 * passes the response's advertisement list to the caller. Each successful fetch also clears the
 * ranking timestamp through CastleQuestRankingService.ReserveUpdate, so ranking data counts as
 * stale after castle info changes. IsUpdated treats the data as fresh only within the same clock
 * hour as the save.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Services {
	public class CastleQuestService {

		CastleQuestInfoDao castleQuestInfoDao;

		public CastleQuestService(CastleQuestInfoDao castleQuestInfoDao){
			this.castleQuestInfoDao           = castleQuestInfoDao;
		}

		// データ取得が要求された時
		// onSccess: HTTP通信成功時の処理
		// onFailure: HTTP通信失敗時の処理
		// needIndicator: ロードインジケータの表示の要不要
		public void UpdateData(Action<List<Advertisement>> onSuccess, Func<string, bool> onFailure=null, bool needIndicator=true) {
			if(needIndicator) GlobalMenuManager.Instance.ShowLoadIndicator();
			
			var apiRequest = new CastleQuestInfoApiRequest();
			apiRequest.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<CastleQuestInfo>>(
				res => {
					var apiResponse = res.GetApiResponse();
					// The entry is saved and the timestamp set before the ranking is invalidated
					// and onSuccess is called.
					UpdateData(apiResponse);
					// After this, the next CastleQuestRankingService.IsUpdated returns false, so
					// the ranking is fetched again.
					CastleQuestRankingService.ReserveUpdate();
					onSuccess(apiResponse.Data.entry.advertisements);
				},
				res => onFailure == null || onFailure(res.GetApiResponse().Error), 
				null, 
				() => {
					// The indicator is hidden only when this call showed it.
					if(needIndicator) GlobalMenuManager.Instance.HideLoadIndicator();
				}
			);
			apiRequest.Send();
		}

		// APIレスポンスの処理
		void UpdateData(ApiResponse<ApiDataSimple<CastleQuestInfo>> response) {
			var apiData = response.Data;
			castleQuestInfoDao.Save(apiData.entry);
			MarkUpdate();
		}

		// 更新フラグを設置する
		void MarkUpdate() {
			MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.CastleQuestUpdated, DateTime.Now);
		}

		// 予約された更新フラグを消す
		public static void ReserveUpdate() {
			MemoryStorageManager.Instance.PopLoad<DateTime>(MemoryStorageManager.StorageKey.CastleQuestUpdated);
		}

		// データが更新されている時 true, そうでない時 false
		public bool IsUpdated() {
			var option = MemoryStorageManager.Instance.Load<DateTime>(MemoryStorageManager.StorageKey.CastleQuestUpdated);
			if(option.IsDefined()) {
				var updatedAt = option.Get();
				// The date and hour are compared: saved at 10:59 and checked at 11:00 is stale, as is
				// a save at 10:00 on another day.
				var now = DateTime.Now;
				if(updatedAt.Date != now.Date || updatedAt.Hour != now.Hour) {
					return false;
				}
				return true;
			}
			// A missing timestamp, either never saved or removed by ReserveUpdate, means the data
			// is not updated.
			return false;
		}
	}
}
