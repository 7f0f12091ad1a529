/*
 * Fetches the ranking list for the castle in the injected CastleQuestInfo, saves it through the
 * DAO and stores the save time in memory storage. IsUpdated compares that time with the clock so
 * callers can skip refetching while the data is fresh. The static ReserveUpdate removes the stored
 * time, which makes the next IsUpdated return false; CastleQuestService calls it after castle info
 * reloads.
 */
using System;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Services {
	// お城のランキング情報を取得する
	public class CastleQuestRankingService {
		CastleQuestInfo 		catleQuestInfo;
		CastleQuestRankingInfoDao	castleQuestRankingInfoDao;

		// コンストラクタ
		public CastleQuestRankingService(CastleQuestInfo catleQuestInfo, CastleQuestRankingInfoDao castleQuestRankingInfoDao) {
			this.catleQuestInfo            = catleQuestInfo;
			this.castleQuestRankingInfoDao = castleQuestRankingInfoDao;
		}


		// データ取得が要求された時
		// onSccess: HTTP通信成功時の処理
		// onFailure: HTTP通信失敗時の処理
		// needIndicator: ロードインジケータの表示の要不要
		public void UpdateData(Action onSuccess, Action<string> onFailure=null, bool needIndicator=true) {
			if (needIndicator) GlobalMenuManager.Instance.ShowLoadIndicator();

			// The castle id comes from the CastleQuestInfo given at construction.
			var apiRequest = new CastleQuestRankingApiRequest(catleQuestInfo.castle.id);
			apiRequest.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<CastleQuestRankingInfo>>(
				res => {
					// The ranking is saved and its timestamp set before onSuccess runs, so a
					// callback that checks IsUpdated sees true.
					UpdateData(res.GetApiResponse());
					onSuccess();
				},
				res => {
					if(onFailure != null) onFailure(res.GetApiResponse().Error);
					// The handler returns true whether or not an onFailure callback was given.
					return true;
				}, null, 
				() => {
					// The indicator is hidden here only if this call showed it, which matches the
					// check at the start.
					if (needIndicator) GlobalMenuManager.Instance.HideLoadIndicator();
				}
			);
			apiRequest.Send();
		}

		// APIレスポンスの処理
		void UpdateData(ApiResponse<ApiDataList<CastleQuestRankingInfo>> response) {
			var apiData = response.Data;
			castleQuestRankingInfoDao.Save(apiData.entry);
			MarkUpdate();
		}

		// 更新フラグを設置する
		void MarkUpdate() {
			MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.CastleQuestRankingUpdated, DateTime.Now);
		}

		// 予約された更新フラグを消す
		public static void ReserveUpdate() {
			// The popped value is discarded. The call only removes the stored time.
			MemoryStorageManager.Instance.PopLoad<DateTime>(MemoryStorageManager.StorageKey.CastleQuestRankingUpdated);
		}

		// データが更新されている時 true, そうでない時 false
		public bool IsUpdated() {
			// The stored value is the DateTime written by MarkUpdate after the last successful
			// fetch.
			var option = MemoryStorageManager.Instance.Load<DateTime>(MemoryStorageManager.StorageKey.CastleQuestRankingUpdated);
			if(option.IsDefined()) {
				var updatedAt = option.Get();
				var nowDateTime = DateTime.Now;
				if(updatedAt.Date != nowDateTime.Date) {
					return false;
				}
				if(updatedAt.Hour != nowDateTime.Hour) {
					return false;
				}
				// Only reached when date and hour match, so both minutes lie in the same hour:
				// saved at 10:02, checked at 10:17 gives 15 and counts as stale.
				if(DateTime.Now.Minute - updatedAt.Minute >= 15) {
					return false;
				}
				return true;
			}
			// No stored time counts as not updated. This covers both a fetch that never happened
			// and a time cleared by ReserveUpdate.
			return false;
		}


	}
}
