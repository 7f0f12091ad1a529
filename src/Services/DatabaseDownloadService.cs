/*
 * Fetches a set of server resources at login and writes each one into local storage.
 * ProcessDownload builds fifteen DownloadProcess steps and appends them all to one
 * DownloadProcessor. The processor runs in two phases. First it starts every download at once and
 * waits until each has reported. Only if none failed does it run every finalize step, which saves
 * the data, and it waits for those reports too. The first response that carries a Date header is
 * also stored as the last login time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Services {
	/// <summary>
	/// Holds the DAOs and services that the closures built in ProcessDownload write into once a run
	/// is under way.
	/// </summary>
	public class DatabaseDownloadService {
		MonsterParameterDao monsterParameterDao;
		MonsterRecipeDao monsterRecipeDao;
		UserMonsterDao userMonsterDao;
		AlbumInfoDao albumInfoDao;
		AlbumMonsterDao albumMonsterDao;
		PresentReceiveService presentRecieveService;
		QuestService questService;
		MissionService missionService;
		FriendService friendService;
		BannerDao bannerDao;
		ConfigurationDao configurationDao;
		FoodAbilityDao foodAbilityDao;
		CurrencyItemService currencyItemService;
		UserRaceCollectionDao userRaceCollectionDao;
		CookingRecipeDao cookingRecipeDao;
		KitchenLevelDao kitchenLevelDao;
		MissionSetLoopDao missionSetLoopDao;
		MissionReadService missionReadService;
		FoodDao foodDao;
		UserMissionConfigService userMissionConfigService;

		/// <summary>
		/// Only stores its arguments, so that closures created later in ProcessDownload can reach
		/// them.
		/// </summary>
		public DatabaseDownloadService(MonsterParameterDao monsterParameterDao, MonsterRecipeDao monsterRecipeDao, UserMonsterDao userMonsterDao, AlbumInfoDao albumInfoDao, AlbumMonsterDao albumMonsterDao, PresentReceiveService presentRecieveService, QuestService questService, FriendService friendService, BannerDao bannerDao, ConfigurationDao configurationDao, FoodAbilityDao foodAbilityDao, CurrencyItemService currencyItemService, UserRaceCollectionDao userRaceCollectionDao, CookingRecipeDao cookingRecipeDao, KitchenLevelDao kitchenLevelDao, FoodDao foodDao, MissionReadService missionReadService, UserMissionConfigService userMissionConfigService) {
			this.monsterParameterDao = monsterParameterDao;
			this.monsterRecipeDao = monsterRecipeDao;
			this.userMonsterDao = userMonsterDao;
			this.albumInfoDao = albumInfoDao;
			this.albumMonsterDao = albumMonsterDao;
			
			this.presentRecieveService = presentRecieveService;
			this.questService = questService;
			this.friendService = friendService;
			this.bannerDao = bannerDao;
			this.configurationDao = configurationDao;
			this.foodAbilityDao = foodAbilityDao;
			this.currencyItemService = currencyItemService;
			this.userRaceCollectionDao = userRaceCollectionDao;
			this.cookingRecipeDao = cookingRecipeDao;
			this.kitchenLevelDao = kitchenLevelDao;
			this.foodDao = foodDao;
			this.missionReadService = missionReadService;
			this.userMissionConfigService = userMissionConfigService;
		}
		/// <summary>
		/// These are the accepted shapes of the HTTP Date header: one with a numeric offset, and
		/// "r", the RFC1123 pattern ending in GMT. Parsing uses InvariantInfo so that English day
		/// and month names parse on any device culture.
		/// </summary>
		static readonly string[] ExpectedFormats = { "ddd, d MMM yyyy HH':'mm':'ss zzz", "r" };
		/// <summary>
		/// Clears the stored login time so that the first response of the new run can write it
		/// again.
		/// </summary>
		void ResetLastLoginTime () {
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Delete (MemoryStorageManager.StorageKey.LastLoginTime);
		}
		/// <summary>
		/// Saves the server time taken from a response's Date header, shifted by nine hours.
		/// Nothing is saved when the header is absent or a time is already stored.
		/// </summary>
		void RegisterLastLoginTime<T> (ApiResponse<T> response) {

			Option<string> dateOption = response.GetHeader ("Date");
			if (!dateOption.IsDefined ()) {
				return;
			}
			// All downloads are in flight together, so whichever response arrives first with a
			// Date header sets the value. Later responses in the same run return here.
			if (ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Exists (MemoryStorageManager.StorageKey.LastLoginTime)) {
				return;
			}
			// Reaching this line means IsDefined has already been checked above.
			string dateString = dateOption.GetOrException (null);
			// A header that matches neither pattern makes ParseExact throw, and it does so before
			// the caller's p.OnSuccessDownload line runs.
			DateTime buffer = DateTime.ParseExact (dateString, ExpectedFormats, System.Globalization.DateTimeFormatInfo.InvariantInfo, System.Globalization.DateTimeStyles.None);
			// For an "r" header the parsed value holds the GMT clock time. A time of 15:00 GMT
			// becomes 00:00 of the following day after the nine-hour shift.
			DateTime jstTime = buffer.AddHours (9);
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<DateTime> (MemoryStorageManager.StorageKey.LastLoginTime, jstTime);
		}
		/// <summary>
		/// Builds the whole download run and starts it. onSuccess fires after every download and
		/// every finalize has succeeded. onFailureFinalize fires when all downloads succeeded but
		/// at least one finalize failed.
		/// </summary>
		public void ProcessDownload (MonoBehaviour context, Action onSuccess, Action onFailureFinalize) {
			{ var _obj = ApplicationSelririxMonoBehaviour<UserDataManager>.CreateInstance (); }
			{ var _obj = ApplicationSelririxMonoBehaviour<FileStorageManager>.CreateInstance (); }
			{ var _obj = SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.CreateInstance (); }

			// The managers above are created first because the callbacks below reach them through
			// Instance. For example, the user-info finalize calls UserDataManager.
			Debug.Log ("download start.");

			// Must run before Start so that RegisterLastLoginTime can store a fresh value during
			// this run.
			ResetLastLoginTime ();

			// Used for the total-time log written when the whole run succeeds.
			float _timeFirst = Time.realtimeSinceStartup;

			MonoBehaviour c = context;
			Action _onSuccess = () => {
				Debug.Log ("check point download end. total score: " + (Time.realtimeSinceStartup - _timeFirst));
				onSuccess ();
			};
			// A download failure runs this empty action. That run then ends without calling
			// onSuccess or onFailureFinalize.
			Action _onFailureDownload = () => { /* do nothing */ };
			Action _onFailureFinalize = () => {
				onFailureFinalize ();
			};
			// Every processor variable below refers to this same instance. Their names do not
			// create separate stages: all fifteen processes share one list and run in the same two
			// phases.
			DownloadProcessor processor = new DownloadProcessor (c, _onSuccess, _onFailureDownload, _onFailureFinalize);
			DownloadProcessor prefinalizeProcessor = processor;
			// This step runs synchronously inside DoDownload and reports success with a null
			// result. Its finalize therefore ignores the result it is given.
			Action<DownloadProcess> prefinalize = (p) => {
				float _time1 = Time.realtimeSinceStartup;
				presentRecieveService.ReserveUpdate ();
				Debug.Log ("check point 1: " + (Time.realtimeSinceStartup - _time1));
				p.OnSuccessDownload (null);
			};
			Action<DownloadProcess, object> prefinalizeFinalize = (p, r) => {
				// do nothing
				p.OnSuccessFinalize ();
			};
			prefinalizeProcessor.Append (new DownloadProcess (prefinalize, prefinalizeFinalize, "check point 1"));

			{
				// Each request-based download follows the same pattern. It builds the request and
				// attaches a handler whose success callback records the login time and passes the
				// typed response to OnSuccessDownload as the process result. The handler's failure
				// callback reports failure and returns true. Send returns at once, and the
				// callbacks arrive later.
				Action<DownloadProcess> download = (p) => {
					float _time2 = Time.realtimeSinceStartup;
					{ var requestInstance = new Selririx.Moefan.Data.Api.ConfigurationsApiInfoRequest (); var handlerInstance = new Selririx.Moefan.Data.ApiRequestHandlerBasic<Selririx.Moefan.Data.ApiDataSimple<Selririx.Moefan.Models.Entities.Configuration>> ((res) => {
							Debug.Log ("check point 2: " + (Time.realtimeSinceStartup - _time2));
							ApiResponse<ApiDataSimple<Configuration>> r = res.GetApiResponse ();
							RegisterLastLoginTime (r);
							p.OnSuccessDownload (r);
						}, (res) => {
							p.OnFailureDownload ();
							return true;
						}, null, null); handlerInstance.EnableSinglePopup = true; requestInstance.ApiRequestHandler = handlerInstance; requestInstance.Send (); }
				};
				// The result arrives as object and is cast back here. The cast type must match the
				// handler's generic type; a mismatch throws, and the catch turns that into a
				// finalize failure. The catch matters because a finalize that threw without
				// reporting would leave the counting loop waiting forever.
				Action<DownloadProcess, object> finalize = (p, r) => {
					try {
						var res = (ApiResponse<ApiDataSimple<Configuration>>)r;
						configurationDao.Save (res.Data.entry);
						p.OnSuccessFinalize ();
					
					} catch (Exception ex) {
						Debug.LogError ("exception: " + ex.StackTrace);
						p.OnFailureFinalize ();
					}
				};
				processor.Append (new DownloadProcess (download, finalize, "check point 2"));
			}
			// DatabaseDownloadService uses these results.
			//      QuestService.UpdateData()
			{
				// Downloads quest data. Unlike the other steps, its finalize passes the whole
				// response to QuestService instead of only the entry.
				Action<DownloadProcess> download = (p) => {
					float _time3 = Time.realtimeSinceStartup;
					{ var requestInstance = new Selririx.Moefan.Data.Api.QuestInfoApiRequest (); var handlerInstance = new Selririx.Moefan.Data.ApiRequestHandlerBasic<Selririx.Moefan.Data.ApiDataSimple<Selririx.Moefan.Models.Entities.QuestResult>> ((res) => {
							Debug.Log ("check point 3: " + (Time.realtimeSinceStartup - _time3));
							ApiResponse<ApiDataSimple<QuestResult>> r = res.GetApiResponse ();
							RegisterLastLoginTime (r);
							p.OnSuccessDownload (r);
						}, (res) => {
							p.OnFailureDownload ();
							return true;
						}, null, null); handlerInstance.EnableSinglePopup = true; requestInstance.ApiRequestHandler = handlerInstance; requestInstance.Send (); }
				};
				Action<DownloadProcess, object> finalize = (p, r) => {
					try {
						var res = (ApiResponse<ApiDataSimple<QuestResult>>)r;
						questService.UpdateData (res);
						p.OnSuccessFinalize ();
					
					} catch (Exception ex) {
						Debug.LogError ("exception: " + ex.StackTrace);
						p.OnFailureFinalize ();
					}
				};
				processor.Append (new DownloadProcess (download, finalize, "check point 3"));
			}
			// DatabaseDownloadService uses these results.
			//      albumInfoDao.Save()
			//      userRaceCollectionDao.Save()
			//      albumMonsterDao.Save()
			{
				// Downloads the album. One entry feeds three DAOs.
				Action<DownloadProcess> download = (p) => {
					float _time4 = Time.realtimeSinceStartup;
					{ var requestInstance = new Selririx.Moefan.Data.Api.AlbumApiRequest (); var handlerInstance = new Selririx.Moefan.Data.ApiRequestHandlerBasic<Selririx.Moefan.Data.ApiDataSimple<Selririx.Moefan.Models.Entities.Album>> ((res) => {
							Debug.Log ("check point 4: " + (Time.realtimeSinceStartup - _time4));
							ApiResponse<ApiDataSimple<Album>> r = res.GetApiResponse ();
							RegisterLastLoginTime (r);
							p.OnSuccessDownload (r);
						}, (res) => {
							p.OnFailureDownload ();
							return true;
						}, null, null); handlerInstance.EnableSinglePopup = true; requestInstance.ApiRequestHandler = handlerInstance; requestInstance.Send (); }
				};
				Action<DownloadProcess, object> finalize = (p, r) => {
					try {
						var res = (ApiResponse<ApiDataSimple<Album>>)r;
						Album album = res.Data.entry;
						// If a later Save throws, the saves before it have already run, and the
						// process still reports failure.
						albumInfoDao.Save (album.albumInfo);
						userRaceCollectionDao.Save (album.raceCollections);
						albumMonsterDao.Save (album.albumMonsters);
						p.OnSuccessFinalize ();
					
					} catch (Exception ex) {
						Debug.LogError ("exception: " + ex.StackTrace);
						p.OnFailureFinalize ();
					}
				};
				processor.Append (new DownloadProcess (download, finalize, "check point 4"));
			}
			// DatabaseDownloadService uses these results.
			//      monsterRecipeDao.Save()
			{
				// The list endpoints from here on return ApiDataList. Their entry is passed
				// straight to the matching DAO.
				Action<DownloadProcess> download = (p) => {
					float _time5 = Time.realtimeSinceStartup;
					{ var requestInstance = new Selririx.Moefan.Data.Api.MonsterRecipeListApiRequest (); var handlerInstance = new Selririx.Moefan.Data.ApiRequestHandlerBasic<Selririx.Moefan.Data.ApiDataList<Selririx.Moefan.Models.Entities.MonsterRecipe>> ((res) => {
							Debug.Log ("check point 5: " + (Time.realtimeSinceStartup - _time5));
							ApiResponse<ApiDataList<MonsterRecipe>> r = res.GetApiResponse ();
							RegisterLastLoginTime (r);
							p.OnSuccessDownload (r);
						}, (res) => {
							p.OnFailureDownload ();
							return true;
						}, null, null); handlerInstance.EnableSinglePopup = true; requestInstance.ApiRequestHandler = handlerInstance; requestInstance.Send (); }
				};
				Action<DownloadProcess, object> finalize = (p, r) => {
					try {
						var res = (ApiResponse<ApiDataList<MonsterRecipe>>)r;
						ApiDataList<MonsterRecipe> apiData = res.Data;
						monsterRecipeDao.Save (apiData.entry);
						p.OnSuccessFinalize ();
					
					} catch (Exception ex) {
						Debug.LogError ("exception: " + ex.StackTrace);
						p.OnFailureFinalize ();
					}
				};
				processor.Append (new DownloadProcess (download, finalize, "check point 5"));
			}
			// DatabaseDownloadService uses these results.
			//      userMonsterDao.Save()
			{
				Action<DownloadProcess> download = (p) => {
					float _time6 = Time.realtimeSinceStartup;
					{ var requestInstance = new Selririx.Moefan.Data.Api.UserMonsterListApiRequest (); var handlerInstance = new Selririx.Moefan.Data.ApiRequestHandlerBasic<Selririx.Moefan.Data.ApiDataList<Selririx.Moefan.Models.Entities.UserMonster>> ((res) => {
							Debug.Log ("check point 6: " + (Time.realtimeSinceStartup - _time6));
							ApiResponse<ApiDataList<UserMonster>> r = res.GetApiResponse ();
							RegisterLastLoginTime (r);
							p.OnSuccessDownload (r);
						}, (res) => {
							p.OnFailureDownload ();
							return true;
						}, null, null); handlerInstance.EnableSinglePopup = true; requestInstance.ApiRequestHandler = handlerInstance; requestInstance.Send (); }
				};
				Action<DownloadProcess, object> finalize = (p, r) => {
					try {
						var res = (ApiResponse<ApiDataList<UserMonster>>)r;
						userMonsterDao.Save (res.Data.entry);
						p.OnSuccessFinalize ();
					
					} catch (Exception ex) {
						Debug.LogError ("exception: " + ex.StackTrace);
						p.OnFailureFinalize ();
					}
				};
				processor.Append (new DownloadProcess (download, finalize, "check point 6"));
			}
			// DatabaseDownloadService uses these results.
			//      monsterParameterDao.Save()
			{
				Action<DownloadProcess> download = (p) => {
					float _time7 = Time.realtimeSinceStartup;
					{ var requestInstance = new Selririx.Moefan.Data.Api.MonsterParameterApiRequest (); var handlerInstance = new Selririx.Moefan.Data.ApiRequestHandlerBasic<Selririx.Moefan.Data.ApiDataList<Selririx.Moefan.Models.Entities.MonsterParameter>> ((res) => {
							Debug.Log ("check point 7: " + (Time.realtimeSinceStartup - _time7));
							ApiResponse<ApiDataList<MonsterParameter>> r = res.GetApiResponse ();
							RegisterLastLoginTime (r);
							p.OnSuccessDownload (r);
						}, (res) => {
							p.OnFailureDownload ();
							return true;
						}, null, null); handlerInstance.EnableSinglePopup = true; requestInstance.ApiRequestHandler = handlerInstance; requestInstance.Send (); }
				};
				Action<DownloadProcess, object> finalize = (p, r) => {
					try {
						var res = (ApiResponse<ApiDataList<MonsterParameter>>)r;
						monsterParameterDao.Save (res.Data.entry);
						p.OnSuccessFinalize ();
					
					} catch (Exception ex) {
						Debug.LogError ("exception: " + ex.StackTrace);
						p.OnFailureFinalize ();
					}
				};
				processor.Append (new DownloadProcess (download, finalize, "check point 7"));
			} 
			// This is the same processor under another name, so these steps join the one shared
			// list.
			DownloadProcessor secondstageProcessor = processor;
			{
				Action<DownloadProcess> download = (p) => {
					float _time8 = Time.realtimeSinceStartup;
					{ var requestInstance = new Selririx.Moefan.Data.Api.UserInfoApiRequest (); var handlerInstance = new Selririx.Moefan.Data.ApiRequestHandlerBasic<Selririx.Moefan.Data.ApiDataSimple<Selririx.Moefan.Models.Entities.User>> ((res) => {
							Debug.Log ("check point 8: " + (Time.realtimeSinceStartup - _time8));
							ApiResponse<ApiDataSimple<Selririx.Moefan.Models.Entities.User>> r = res.GetApiResponse ();
							RegisterLastLoginTime (r);
							p.OnSuccessDownload (r);
						}, (res) => {
							p.OnFailureDownload ();
							return true;
						}, null, null); handlerInstance.EnableSinglePopup = true; requestInstance.ApiRequestHandler = handlerInstance; requestInstance.Send (); }
				};
				Action<DownloadProcess, object> finalize = (p, r) => {
					try {
						var res = (ApiResponse<ApiDataSimple<User>>)r;
						// Replaces the user data held by UserDataManager, which was created at the
						// top of ProcessDownload.
						ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew (res.Data.entry);
						p.OnSuccessFinalize ();
					
					} catch (Exception ex) {
						Debug.LogError ("exception: " + ex.StackTrace);
						p.OnFailureFinalize ();
					}
				};
				secondstageProcessor.Append (new DownloadProcess (download, finalize, "check point 8"));
			}
			// DatabaseDownloadService uses these results.
			//      bannerDao.Save()
			{
				Action<DownloadProcess> download = (p) => {
					float _time9 = Time.realtimeSinceStartup;
					{ var requestInstance = new Selririx.Moefan.Data.Api.BannerApiRequest (); var handlerInstance = new Selririx.Moefan.Data.ApiRequestHandlerBasic<Selririx.Moefan.Data.ApiDataList<Selririx.Moefan.Models.Entities.Banner>> ((res) => {
							Debug.Log ("check point 9: " + (Time.realtimeSinceStartup - _time9));
							ApiResponse<ApiDataList<Banner>> r = res.GetApiResponse ();
							RegisterLastLoginTime (r);
							p.OnSuccessDownload (r);
						}, (res) => {
							p.OnFailureDownload ();
							return true;
						}, null, null); handlerInstance.EnableSinglePopup = true; requestInstance.ApiRequestHandler = handlerInstance; requestInstance.Send (); }
				};
				Action<DownloadProcess, object> finalize = (p, r) => {
					try {
						var res = (ApiResponse<ApiDataList<Banner>>)r;
						bannerDao.Save (res.Data.entry);
						p.OnSuccessFinalize ();
					
					} catch (Exception ex) {
						Debug.LogError ("exception: " + ex.StackTrace);
						p.OnFailureFinalize ();
					}
				};
				secondstageProcessor.Append (new DownloadProcess (download, finalize, "check point 9"));
			}
			// DatabaseDownloadService uses these results.
			//      friendService.UpdateRecievedPetition()
			{
				Action<DownloadProcess> download = (p) => {
					float _time10 = Time.realtimeSinceStartup;
					{ var requestInstance = new Selririx.Moefan.Data.Api.UserFriendReceivedPetitionListApiRequest (); var handlerInstance = new Selririx.Moefan.Data.ApiRequestHandlerBasic<Selririx.Moefan.Data.ApiDataList<Selririx.Moefan.Models.Entities.UserFriendReceivedPetition>> ((res) => {
							Debug.Log ("check point 10: " + (Time.realtimeSinceStartup - _time10));
							ApiResponse<ApiDataList<UserFriendReceivedPetition>> r = res.GetApiResponse ();
							RegisterLastLoginTime (r);
							p.OnSuccessDownload (r);
						}, (res) => {
							p.OnFailureDownload ();
							return true;
						}, null, null); handlerInstance.EnableSinglePopup = true; requestInstance.ApiRequestHandler = handlerInstance; requestInstance.Send (); }
				};
				Action<DownloadProcess, object> finalize = (p, r) => {
					try {
						var res = (ApiResponse<ApiDataList<UserFriendReceivedPetition>>)r;
						friendService.UpdateRecievedPetition (res);
						p.OnSuccessFinalize ();
					
					} catch (Exception ex) {
						Debug.LogError ("exception: " + ex.StackTrace);
						p.OnFailureFinalize ();
					}
				};
				secondstageProcessor.Append (new DownloadProcess (download, finalize, "check point 10"));
			}
			{
				// This step goes through CurrencyItemService instead of a request handler.
				// ForceUpdate reports through two callbacks with no response object, so the result
				// is null and the finalize has nothing to save.
				Action<DownloadProcess> download = (p) => {
					float _time11 = Time.realtimeSinceStartup;
					currencyItemService.ForceUpdate (() => {
						Debug.Log ("check point 11: " + (Time.realtimeSinceStartup - _time11));
						p.OnSuccessDownload (null);
					}, () => {
						p.OnFailureDownload ();
					});
				};
				Action<DownloadProcess, object> finalize = (p, r) => {
					p.OnSuccessFinalize ();
				};
				secondstageProcessor.Append (new DownloadProcess (download, finalize, "check point 11"));
			}
			{
				Action<DownloadProcess> download = (p) => {
					float _time12 = Time.realtimeSinceStartup;
					{ var requestInstance = new Selririx.Moefan.Data.Api.CookingMasterApiRequest (); var handlerInstance = new Selririx.Moefan.Data.ApiRequestHandlerBasic<Selririx.Moefan.Data.ApiDataSimple<Selririx.Moefan.Models.Entities.CookingInfo>> ((res) => {
							Debug.Log ("check point 12: " + (Time.realtimeSinceStartup - _time12));
							ApiResponse<ApiDataSimple<CookingInfo>> r = res.GetApiResponse ();
							RegisterLastLoginTime (r);
							p.OnSuccessDownload (r);
						}, (res) => {
							p.OnFailureDownload ();
							return true;
						}, null, null); handlerInstance.EnableSinglePopup = true; requestInstance.ApiRequestHandler = handlerInstance; requestInstance.Send (); }
				};
				// Each of the four Save calls reads a different part of the same CookingInfo
				// entry.
				Action<DownloadProcess, object> finalize = (p, r) => {
					try {
						var res = (ApiResponse<ApiDataSimple<CookingInfo>>)r;
						CookingInfo cookingInfo = res.Data.entry;
						cookingRecipeDao.Save (cookingInfo.cookingRecipes);
						kitchenLevelDao.Save (cookingInfo.kitchenLevels);
						foodDao.Save (cookingInfo.foods);
						foodAbilityDao.Save (cookingInfo.foodAbilities);
						p.OnSuccessFinalize ();
					
					} catch (Exception ex) {
						Debug.LogError ("exception: " + ex.StackTrace);
						p.OnFailureFinalize ();
					}
				};
				secondstageProcessor.Append (new DownloadProcess (download, finalize, "check point 12"));
			}
			// These are still aliases of the same processor, like the variables above.
			DownloadProcessor ffinalizeProcessor = processor;
			{
				// Like the first step, this one completes synchronously inside DoDownload. Its
				// success is counted before the coroutine first yields.
				Action<DownloadProcess> download = (p) => {
					float _time13 = Time.realtimeSinceStartup;
					KitchenService.ReserveUpdate ();
					Debug.Log ("check point 13: " + (Time.realtimeSinceStartup - _time13));
					p.OnSuccessDownload (null);
				};
				Action<DownloadProcess, object> finalize = (p, r) => {
					p.OnSuccessFinalize ();
				};
				ffinalizeProcessor.Append (new DownloadProcess (download, finalize, "check point 13"));
			}
			DownloadProcessor lastfinalizeProcessor = processor;
			{
				Action<DownloadProcess> download = (p) => {
					
					float _time14 = Time.realtimeSinceStartup;
					missionReadService.ReserveUpdate ();
					Debug.Log ("check point 14: " + (Time.realtimeSinceStartup - _time14));
					p.OnSuccessDownload (null);
				};
				Action<DownloadProcess, object> finalize = (p, r) => {
					p.OnSuccessFinalize ();
				};
				lastfinalizeProcessor.Append (new DownloadProcess (download, finalize, "check point 14"));
			}
			{
				// The request is built with the latest version read from userMissionConfigService
				// at download time. The finalize writes the server's latestVersion back, and only
				// after every download has succeeded.
				Action<DownloadProcess> download = (p) => {
					float _time15 = Time.realtimeSinceStartup;
					{ var requestInstance = new Selririx.Moefan.Data.Api.MissionFirstProgressionApiRequest (userMissionConfigService.LoadLatestVersion ()); var handlerInstance = new Selririx.Moefan.Data.ApiRequestHandlerBasic<Selririx.Moefan.Models.Entities.MissionFirstProgressionResult> ((res) => {
							Debug.Log ("check point 15: " + (Time.realtimeSinceStartup - _time15));
							ApiResponse<MissionFirstProgressionResult> r = res.GetApiResponse ();
							RegisterLastLoginTime (r);
							p.OnSuccessDownload (r);
						}, (res) => {
							p.OnFailureDownload ();
							return true;
						}, null, null); handlerInstance.EnableSinglePopup = true; requestInstance.ApiRequestHandler = handlerInstance; requestInstance.Send (); }
				};
				Action<DownloadProcess, object> finalize = (p, r) => {
					try {
						var res = (ApiResponse<MissionFirstProgressionResult>)r;
						userMissionConfigService.SaveLatestVersion (res.Data.latestVersion);
						p.OnSuccessFinalize ();
					} catch (Exception ex) {
						Debug.LogError ("exception: " + ex.StackTrace);
						p.OnFailureFinalize ();
					}
				};
				lastfinalizeProcessor.Append (new DownloadProcess (download, finalize, "check point 15"));
			}
			// Steps begin in list order, but request-based steps can complete in any order. Only
			// the success and failure counts decide what happens next.
			processor.Start ();

		}
		/// <summary>
		/// Runs a list of DownloadProcess steps in two phases on the context's coroutines. The load
		/// indicator is shown when Start runs and hidden on each of the three ending paths. Phase
		/// two starts only when phase one ends with no failures.
		/// </summary>
		class DownloadProcessor {
			/// <summary>
			/// List order is the order of Append calls. Both phases walk this list from first to
			/// last.
			/// </summary>
			List<DownloadProcess> processes;
			Action onSuccess;
			Action onFailureDownload;
			Action onFailureFinalize;
			MonoBehaviour context;
			public DownloadProcessor (MonoBehaviour context, Action onSuccess, Action onFailureDownload, Action onFailureFinalize) {
				processes = new List<DownloadProcess> ();
				this.onSuccess = onSuccess;
				this.onFailureDownload = onFailureDownload;
				this.onFailureFinalize = onFailureFinalize;
				this.context = context;
			}
			public void Append (DownloadProcess process) {
				processes.Add (process);
			}
			/// <summary>
			/// Call once, after every Append. Nothing re-runs the list, and a process's counting
			/// callbacks are replaced each time a phase starts.
			/// </summary>
			public void Start () {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator ();
				AnSyncProcessDownload ();
			}
			void AnSyncProcessDownload () {
				context.StartCoroutine (AnSyncProcessDownloadCoroutine ());
			}
			/// <summary>
			/// Phase one sets each process's counting callbacks before starting its download.
			/// Setting them first matters because synchronous steps report inside DoDownload
			/// itself. The counters live in this iterator, and the lambdas update them.
			/// </summary>
			IEnumerator AnSyncProcessDownloadCoroutine () {
				int success = 0;
				int failure = 0;
				for (int i = 0; i < processes.Count; i++) {
					DownloadProcess p = processes [i];
					p.onSuccessDownload = () => {
						success++;
					};
					p.onFailureDownload = () => {
						failure++;
					};
					p.DoDownload ();
				}
				// NOTE プロセスの完了待ち
				while (success + failure < processes.Count) {
					// Checks the counts once per frame. A process that never reports keeps this
					// loop waiting.
					yield return new WaitForEndOfFrame ();
				}
				// NOTE 失敗したプロセスが存在していたらダメ
				if (0 < failure) {
					// A single failure out of fifteen is enough to take this path, even when the
					// other fourteen succeeded.
					OnFailureDownload ();
				} else {
					OnSuccessDownload ();
				}
				yield break;
			}
			void OnSuccessDownload () {
				// Reached only when every download succeeded, so every result field has been set.
				AnSyncProcessFinalize ();
			}
			void AnSyncProcessFinalize () {
				context.StartCoroutine (AnSyncProcessFinalizeCoroutine ());
			}
			/// <summary>
			/// Phase two is built the same way as phase one. The difference is that each finalize
			/// runs through MultiThreadManager, and the counts are raised with Interlocked while
			/// the coroutine reads them once per frame.
			/// </summary>
			IEnumerator AnSyncProcessFinalizeCoroutine () {
				int success = 0;
				int failure = 0;
				for (int i = 0; i < processes.Count; i++) {
					DownloadProcess p = processes [i];
					// the finalize reports come from MultiThreadManager's worker threads at once
					p.onSuccessFinalize = () => {
						System.Threading.Interlocked.Increment (ref success);
					};
					p.onFailureFinalize = () => {
						System.Threading.Interlocked.Increment (ref failure);
					};
					p.DoFinalize ();
				}
				// NOTE プロセスの完了待ち
				while (success + failure < processes.Count) {
					// Waits until every finalize has reported. Every finalize here reports exactly
					// once: either directly, or through its catch block.
					yield return new WaitForEndOfFrame ();
				}
				// NOTE 失敗したプロセスが存在していたらダメ
				if (0 < failure) {
					OnFailureFinalize ();
				} else {
					OnFinish ();
				}
				yield break;
			}
			/// <summary>
			/// This is the only path that reaches the caller's success action.
			/// </summary>
			void OnFinish () {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator ();
				onSuccess ();
			}
			/// <summary>
			/// Runs when any download failed. No finalize runs, so nothing is saved in this run.
			/// </summary>
			void OnFailureDownload () {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator ();
				onFailureDownload ();
			}
			/// <summary>
			/// Runs when the downloads all succeeded but any finalize failed. Finalize steps that
			/// succeeded have already written their data.
			/// </summary>
			void OnFailureFinalize () {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator ();
				onFailureFinalize ();
			}
		}
		/// <summary>
		/// One unit of work made of a download and a finalize. The public actions are set by
		/// DownloadProcessor before each phase. The OnSuccess and OnFailure methods are what the
		/// closures in ProcessDownload call to report back.
		/// </summary>
		class DownloadProcess {
			public Action onSuccessDownload;
			public Action onFailureDownload;
			public Action onSuccessFinalize;
			public Action onFailureFinalize;
			Action<DownloadProcess> download;
			Action<DownloadProcess, object> finalize;
			/// <summary>
			/// Holds the response passed to OnSuccessDownload. It is null for steps that have no
			/// response, and it is read in DoFinalize.
			/// </summary>
			object result;
			string name;
			public DownloadProcess (Action<DownloadProcess> download, Action<DownloadProcess, object> finalize, string name) {
				this.download = download;
				this.finalize = finalize;
				this.name = name;
			}
			/// <summary>
			/// The result is stored before signalling success, so it is already in place when phase
			/// two runs.
			/// </summary>
			public void OnSuccessDownload (object result) {
				this.result = result;
				onSuccessDownload ();
			}
			public void OnFailureDownload () {
				onFailureDownload ();
			}
			public void OnSuccessFinalize () {
				onSuccessFinalize ();
			}
			public void OnFailureFinalize () {
				onFailureFinalize ();
			}
			/// <summary>
			/// Passes this process to the download closure so that the closure can report back
			/// through it.
			/// </summary>
			public void DoDownload () {
				download (this);
			}
			/// <summary>
			/// Queues the finalize on MultiThreadManager and logs when it was requested. The work
			/// function returns null; the completion callback only logs the time elapsed since the
			/// request. The finalize closure reports success or failure itself.
			/// </summary>
			public void DoFinalize () {
				float time = Time.realtimeSinceStartup;
				Debug.Log (name + ": request finalize. : " + time);
				SceneSelririxMonoBehaviour<MultiThreadManager>.Instance.Request (() => {
					finalize (this, result);
					return null;
				}, (r) => {
					Debug.Log (name + ": finish finalized. : " + time + " : " + (Time.realtimeSinceStartup - time));
				});
			}
		}
	}
}
