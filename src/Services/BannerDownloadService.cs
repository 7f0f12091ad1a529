/*
 * Keeps banner images in local storage under Banners/<category>/<bannerId>. DownloadResources
 * walks a list one banner at a time, passing each to DownloadResource, which fetches the bytes,
 * checks their MD5 digest against banner.hash and saves them through SaveResource. LoadSprite and
 * AnsyncLoadSprite read those files back into sprites. PurgeBannerResources deletes files for
 * banners no longer listed, and Repair clears both the stored banner list and the whole directory.
 * The bannerDao supplies banner records for the Find and Select queries.
 */
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils.Images;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Selririx.Moefan.Services
{
	public class BannerDownloadService
	{
		private static readonly string BannerRootDirectory = "Banners";
		
		private BannerDao bannerDao;
		
		public BannerDownloadService(BannerDao bannerDao)
		{
			this.bannerDao = bannerDao;
		}
		
		/// <summary>
		/// This is a coroutine, so the caller must run it, for example with StartCoroutine, for
		/// anything to happen. Null callbacks become no-ops, so later calls need no null checks.
		/// </summary>
		public IEnumerator DownloadResources(List<Banner> banners, Action<long> onSuccessAfter = null, Action<long> onFailureAfter = null, Action onDowloadResourceAfter = null, bool useIndicator = true)
		{
			if (useIndicator)
			{
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
			}
			onSuccessAfter = (onSuccessAfter ?? new Action<long>(delegate(long _)
			{
			}));
			onFailureAfter = (onFailureAfter ?? new Action<long>(delegate(long _)
			{
			}));
			onDowloadResourceAfter = (onDowloadResourceAfter ?? new Action(delegate()
			{
			}));
			// Shared with the two callbacks below. isDownloading holds the loop on the current
			// banner until a callback clears it, and isFailed stops later banners once one fails.
			bool isDownloading = true;
			bool isFailed = false;
			Action<long> successCallback = delegate(long bannerId)
			{
				onSuccessAfter(bannerId);
				isDownloading = false;
			};
			Action<long> failureCallback = delegate(long bannerId)
			{
				onFailureAfter(bannerId);
				isDownloading = false;
				isFailed = true;
			};
			List<Banner>.Enumerator enumerator = banners.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Banner banner = enumerator.Current;
					// After a failure the loop ends here, and the indicator hide and
					// onDowloadResourceAfter below still run.
					if (isFailed)
					{
						break;
					}
					isDownloading = true;
					this.DownloadResource(banner, successCallback, failureCallback);
					// Polls every 0.1 seconds, so banners are fetched strictly one after another
					// and never in parallel.
					while (isDownloading)
					{
						yield return new WaitForSeconds(0.1f);
					}
				}
			}
			finally
			{
				((IDisposable)enumerator).Dispose();
			}
			if (useIndicator)
			{
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
			}
			// Runs after success, after failure and for an empty list alike, so it does not mean
			// every banner was saved.
			onDowloadResourceAfter();
			yield break;
		}
		
		public void DownloadResource(Banner banner, Action<long> onSuccessAfter = null, Action<long> onFailureAfter = null)
		{
			onSuccessAfter = (onSuccessAfter ?? new Action<long>(delegate(long _)
			{
			}));
			onFailureAfter = (onFailureAfter ?? new Action<long>(delegate(long _)
			{
			}));
			BannerDownloadApiRequest bannerDownloadApiRequest = new BannerDownloadApiRequest(banner.id);
			bannerDownloadApiRequest.ApiRequestHandler = new ApiRequestHandlerBasic<byte[]>(delegate(ApiRequest<byte[]> r)
			{
				byte[] data = r.GetApiResponse().Data;
				// A response whose digest differs from banner.hash is logged and reported as a
				// failure, and nothing is written.
				if (this.ValidateHash(data, banner.hash))
				{
					this.SaveResource(banner.id, banner.GetCategory(), data);
					onSuccessAfter(banner.id);
				}
				else
				{
					Debug.Log("BannerDownloadApiRequest Failure!! bannerId: " + banner.id);
					onFailureAfter(banner.id);
				}
			}, delegate(ApiRequest<byte[]> r)
			{
				// Request-level failures are reported the same way as a hash mismatch, and the
				// handler then returns true.
				Debug.Log("BannerDownloadApiRequest Failure!! bannerId: " + banner.id);
				onFailureAfter(banner.id);
				return true;
			}, null, null);
			bannerDownloadApiRequest.Send();
		}
		
		public void DeleteResouce(long bannerId, Banner.Category category)
		{
			string relativeFilePath = this.GetRelativeFilePath(bannerId, category);
			// Deleting a missing file is a no-op.
			if (ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Exists(relativeFilePath))
			{
				ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Delete(relativeFilePath);
				Debug.Log("DeleteResource " + bannerId);
			}
		}
		
		public void SaveResource(long bannerId, Banner.Category category, byte[] bytes)
		{
			string relativeDirPath = this.GetRelativeDirPath(category);
			string relativeFilePath = this.GetRelativeFilePath(bannerId, category);
			// The category directory is created on the first save so the file write has a parent.
			if (!ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.ExistsDirectory(relativeDirPath))
			{
				ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.CreateDirectory(relativeDirPath);
			}
			ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Save(relativeFilePath, bytes);
			Debug.Log("SaveResource " + relativeFilePath);
		}
		
		public Option<Sprite> LoadSprite(long bannerId, Banner.Category category, string hash = null)
		{
			// Only existence is checked here. If a hash is given, it is checked against the loaded
			// bytes below instead.
			if (!this.HasResource(bannerId, category, null))
			{
				return new None<Sprite>();
			}
			string relativeFilePath = this.GetRelativeFilePath(bannerId, category);
			byte[] array = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(relativeFilePath);
			// A mismatch gives None rather than a sprite built from unverified bytes.
			if (StringExtensions.IsDefined(hash) && !this.ValidateHash(array, hash))
			{
				return new None<Sprite>();
			}
			Sprite value = SpriteUtil.CreateSpriteFromPngBytes(array);
			return new Some<Sprite>(value);
		}
		
		/// <summary>
		/// The callback fires only when the file exists, reads back non-null and passes any hash
		/// check. Otherwise it never fires, so callers must not wait on it.
		/// </summary>
		public void AnsyncLoadSprite(long bannerId, Banner.Category category, Action<Sprite> callback, string hash = null)
		{
			if (!this.HasResource(bannerId, category, null))
			{
				return;
			}
			string file = this.GetRelativeFilePath(bannerId, category);
			// File bytes are read in the first delegate handed to SimpleThreadManager; the second
			// delegate receives its return value and builds the sprite.
			ApplicationSelririxMonoBehaviour<SimpleThreadManager>.Instance.Request(delegate()
			{
				byte[] result = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(file);
				return result;
			}, delegate(object result)
			{
				if (result != null)
				{
					byte[] array = (byte[])result;
					if (StringExtensions.IsDefined(hash))
					{
						if (!this.ValidateHash(array, hash))
						{
							return;
						}
					}
					Sprite obj = SpriteUtil.CreateSpriteFromPngBytes(array);
					callback(obj);
				}
				else
				{
					Debug.Log("ansync image icon read failed.");
				}
			});
		}
		
		/// <summary>
		/// Only these four categories are purged.
		/// </summary>
		public void PurgeBannerResources(List<Banner> retainedBanners)
		{
			this.PurgeBannerResources(retainedBanners, Banner.Category.GachaWide);
			this.PurgeBannerResources(retainedBanners, Banner.Category.Gacha);
			this.PurgeBannerResources(retainedBanners, Banner.Category.Home);
			this.PurgeBannerResources(retainedBanners, Banner.Category.Quest);
		}
		
		public void PurgeBannerResources(List<Banner> retainedBanners, Banner.Category category)
		{
			List<long> list = this.ListSavedResourceIds(category);
			using (List<long>.Enumerator enumerator = list.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					long id = enumerator.Current;
					// Matches on id alone. With saved Home files 3 and 5 and a retained banner
					// with id 5 in any category, file 3 is deleted and file 5 is kept.
					if (!retainedBanners.Exists((Banner b) => b.id == id))
					{
						this.DeleteResouce(id, category);
					}
				}
			}
		}
		
		public List<long> ListSavedResourceIds(Banner.Category category)
		{
			List<System.IO.FileInfo> list = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.ListDirectory(this.GetRelativeDirPath(category));
			List<string> fileNames = list.Map((System.IO.FileInfo file) => file.Name);
			// Each file name must parse as a long; any other name makes long.Parse throw
			// FormatException.
			return fileNames.Map((string filename) => StructUtil.Wrap(long.Parse(filename)));
		}
		
		public bool HasResource(long bannerId, Banner.Category category, string hash = null)
		{
			string relativeFilePath = this.GetRelativeFilePath(bannerId, category);
			// Without a hash only existence counts. With one, the stored file's digest from
			// FileStorageManager must equal it.
			return ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Exists(relativeFilePath) && (!StringExtensions.IsDefined(hash) || ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.GetDigest(relativeFilePath) == hash);
		}
		
		private bool ValidateHash(byte[] bytes, string expectedHash)
		{
			// Uses plain string equality, so the expected hash must match the digest format
			// exactly, including letter case.
			return MD5Util.digest(bytes) == expectedHash;
		}
		
		private string GetRelativeFilePath(long bannerId, Banner.Category category)
		{
			// Example: bannerId 42 in Home gives Banners/Home/42.
			return StringExtensions.Formats("{0}/{1}", new object[]
			{
				this.GetRelativeDirPath(category),
				bannerId
			});
		}
		
		private string GetRelativeDirPath(Banner.Category category)
		{
			return StringExtensions.Formats("{0}/{1}", new object[]
			{
				BannerDownloadService.BannerRootDirectory,
				category.ToString()
			});
		}
		
		public void Repair(Action callback)
		{
			SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Exists("hoge");
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
			// The first delegate empties the stored banner list and deletes the Banners directory
			// recursively. The second delegate hides the indicator and runs the callback.
			ApplicationSelririxMonoBehaviour<SimpleThreadManager>.Instance.Request(delegate()
			{
				this.bannerDao.Save(new List<Banner>());
				if (ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.ExistsDirectory(BannerDownloadService.BannerRootDirectory))
				{
					ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.DeleteDirectory(BannerDownloadService.BannerRootDirectory, true);
				}
				return null;
			}, delegate(object result)
			{
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
				Debug.Log("CALL Banner End..");
				callback();
			});
		}
		
		public List<Banner> SelectDataAll()
		{
			return this.bannerDao.SelectAll();
		}
		
		public Banner FindOpenedByCategory(Banner.Category category)
		{
			// Uses local DateTime.Now and returns the first opened banner the dao gives, or null
			// when none is open.
			List<Banner> list = this.bannerDao.FindOpenedByCategory(DateTime.Now, category);
			Banner result;
			if (list.IsEmpty<Banner>())
			{
				result = null;
			}
			else
			{
				result = list[0];
			}
			return result;
		}
		
		public List<Banner> FindOpenedListByCategory(Banner.Category category)
		{
			return this.bannerDao.FindOpenedByCategory(DateTime.Now, category);
		}
	}
}
