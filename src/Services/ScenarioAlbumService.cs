/*
 * Serves scenario albums and their chapters either from local DAO tables or, when a refresh is
 * due, from the server API, which rewrites those tables first. Whether a refresh is due is tracked
 * in MemoryStorageManager: one boolean for the album list and one album-id-to-boolean map for
 * chapters. A missing flag counts as due, so the first load of each fetches from the server.
 * ReserveUpdate deletes both entries, so the next LoadAlbums and each album's next LoadChapters
 * fetch again. Flags are set only after a successful fetch, so a failed request leaves the refresh
 * pending.
 */
using System.Collections.Generic;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Services {

	/// <summary>
	/// シナリオアルバム情報を取り扱うサービス
	/// </summary>
	public class ScenarioAlbumService {

		private ScenarioAlbumDao albumDao;
		private ScenarioAlbumChapterDao chapterDao;

		/// <summary>
		/// constructor
		/// </summary>
		public ScenarioAlbumService(ScenarioAlbumDao albumDao, ScenarioAlbumChapterDao chapterDao)
		{
            this.albumDao = albumDao;
			this.chapterDao = chapterDao;
		}

		/// <summary>
		/// データ更新を予約します
		/// データ更新は、次の LoadAlbums、LoadChapters 呼び出し時に実行されます
		/// </summary>
		public void ReserveUpdate()
		{
			var storageManager = MemoryStorageManager.Instance;
			storageManager.Delete(MemoryStorageManager.StorageKey.ScenarioAlbumsUpdated);
			storageManager.Delete(MemoryStorageManager.StorageKey.ScenarioChaptersUpdated);
		}

		/// <summary>
		/// Returns true when the flag is absent or false; for example, right after ReserveUpdate
		/// the key is gone and this yields true.
		/// </summary>
		private bool IsReservedUpdateAlbums()
		{
			Option<bool> option = MemoryStorageManager.Instance.Load<bool>(MemoryStorageManager.StorageKey.ScenarioAlbumsUpdated);
			if (!option.IsDefined())
			{
				return true;
			}
			return !option.Get();
		}

		/// <summary>
		/// Per-album check: with a stored map of {5: true}, album 5 reads from the DAO while album
		/// 7, having no entry, triggers a fetch.
		/// </summary>
		private bool IsReservedUpdateChapters(ScenarioAlbum album)
		{
			Dictionary<long, bool> map = LoadReservedUpdateChaptersMap();
			if (!map.ContainsKey(album.id)) {
				return true;
			}
			return !map[album.id];
		}

		private void MarkUpdatedAlbums()
		{
			MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.ScenarioAlbumsUpdated, true);
		}

		/// <summary>
		/// Writes into the map returned by LoadReservedUpdateChaptersMap without saving it again.
		/// </summary>
		private void MarkUpdatedChapters(ScenarioAlbum album)
		{
			Dictionary<long, bool> map = LoadReservedUpdateChaptersMap();
			map[album.id] = true;
		}

		/// <summary>
		/// Creates and stores an empty map when none is stored yet, so the key is defined on later
		/// calls.
		/// </summary>
		private Dictionary<long, bool> LoadReservedUpdateChaptersMap()
		{
			Option<Dictionary<long, bool>> option = MemoryStorageManager.Instance.Load<Dictionary<long, bool>>(MemoryStorageManager.StorageKey.ScenarioChaptersUpdated);
			if (option.IsDefined())
			{
				return option.Get();
			}
			var map = new Dictionary<long, bool>();
			MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.ScenarioChaptersUpdated, map);
			return map;
		}


		// ########## アルバム取得 ##########

		public void LoadAlbums(System.Action<List<ScenarioAlbum>> onSuccess, System.Action onFailure)
		{
			if (IsReservedUpdateAlbums())
			{
				UpdateAlbums((albums) => {
					MarkUpdatedAlbums();
					onSuccess(albums);
				}, onFailure);
			}
			else
			{
				onSuccess(this.albumDao.SelectAll());
			}
		}

		private void UpdateAlbums(System.Action<List<ScenarioAlbum>> onSuccess, System.Action onFailure)
		{
			var request = new ScenarioAlbumListApiRequest();
			request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<ScenarioAlbum>>((res) => {
				var response = res.GetApiResponse();
				List<ScenarioAlbum> albums = response.Data.entry;

				// The list handed to onSuccess is read back from the DAO after saving, not taken
				// from the response.
				this.albumDao.Save(albums);
				onSuccess(this.albumDao.SelectAll());
			},
			(res) => {
				if (onFailure != null)
				{
					onFailure();
				}
				return true; // falseだとエラーステータスメッセージ表示がされるため、trueを返しておく
			});
			request.Send();
		}


		// ########## チャプター取得 ##########

		public void LoadChapters(ScenarioAlbum album, System.Action<List<ScenarioAlbumChapter>> onSuccess, System.Action onFailure)
		{
			if (IsReservedUpdateChapters(album))
			{
				UpdateChapters(album, (chapters) => {
					MarkUpdatedChapters(album);
					onSuccess(chapters);
				}, onFailure);
			}
			else
			{
				onSuccess(this.chapterDao.SelectByAlbumId(album.id));
			}
		}

		private void UpdateChapters (ScenarioAlbum album, System.Action<List<ScenarioAlbumChapter>> onSuccess, System.Action onFailure)
		{
			var request = new ScenarioAlbumDetailApiRequest(album.id);
			request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<ScenarioAlbumDetailResult>>((res) => {
				var response = res.GetApiResponse();
				ScenarioAlbumDetailResult result = response.Data.entry;
				List<ScenarioAlbumChapter> chapters = result.chapters;

				// Deleting before adding replaces the album's chapters rather than merging, so
				// chapters the server no longer returns disappear locally.
				this.chapterDao.DeleteByAlbumId(album.id);
				this.chapterDao.Add(chapters);
				onSuccess(this.chapterDao.SelectByAlbumId(album.id));
			},
			(res) => {
				if (onFailure != null)
				{
					onFailure();
				}
				return true; // falseだとエラーステータスメッセージ表示がされるため、trueを返しておく
			});
			request.Send();
		}
	}
}
