/*
 * Runs the gacha screen. On Start it builds its services, registers a back-key action that returns
 * to Home, starts the stone-balance display and fetches the gacha list, first waiting for any
 * tutorial explanation to finish. The list response's missing banner resources are downloaded
 * before the panels are initialized and any advertisement stories are played. Tapping a panel
 * checks monster stock and then opens a confirmation popup whose buttons depend on whether the
 * user can draw. A confirmed draw sends a tutorial or normal draw request with a fresh token; on
 * success the result is put in MemoryStorageManager and the GachaDirector scene is loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;
using Selririx.Framework;
using Selririx.Moefan.Services;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Controllers.Tutorial.Gacha1;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.Gacha
{
	using Gacha = Selririx.Moefan.Models.Entities.Gacha;
	using GachaResult = Selririx.Moefan.Models.Entities.GachaResult;
	/// <summary>
	/// Never assigns its public fields, so each must be set on the scene object before Awake runs.
	/// </summary>
	public class GachaController : SelririxMonoBehaviour
	{
		public CharacterTalkBalloonController characterTalkBalloonController;

		public BasicTweenPlayer talkBalloonNextArrow;
		public Text ownedFreeStone;
		public Text ownedPaidStone;
		public Text ownedGachaPoint;
		public TutorialGachaController tutorialGachaController;
		public GameObject overMaxMonsterStockWindowPrefab;
		public GachaDisplayGroupPanelsController gachaDisplayGroupPanelsController;
		public AdvertisementStoryPlayerController advertisementStoryPlayerController;

		/// <summary>
		/// Built in Start and used only by SaveGachaDrawResult, which schedules a present refresh
		/// after each normal draw.
		/// </summary>
		PresentReceiveService presentReceiveService = null;
		BannerDownloadService bannerDownloadService = null;
		MissionReadService missionReadService = null;
		/// <summary>
		/// Created in Awake because OnTapGachaPanel counts owned monsters with it and
		/// SaveGachaDrawResult appends new ones.
		/// </summary>
		UserMonsterDao userMonsterDao = null;
		/// <summary>
		/// Holds the single balance-polling loop, so ShowOwnedStone can tell whether that loop has
		/// already started.
		/// </summary>
		Coroutine updateOwnedStoneCoroutine = null;

		ConfigurationDao configurationDao = null;

		/// <summary>
		/// Passed as the retry budget of a normal draw. With 1, the first failed bad request offers
		/// one retry with a budget of 0, and a second failure returns true and falls through to the
		/// common handler.
		/// </summary>
		readonly int MaxRetryCount = 1;

		// ガチャ結果
		long displayTime = 0L;

		void Awake()
		{
			userMonsterDao = new UserMonsterDao();
			configurationDao = new ConfigurationDao();
			// Initialized here so the advertisement player is ready before ShowGachaListAfter
			// assigns its fade callbacks and calls Play.
			advertisementStoryPlayerController.Initialize();
		}

		void Start()
		{
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.Gacha);
			// Fades in only when the menu is still faded out, for example after the black fade
			// that precedes a scene load.
			if(ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.IsFadeOut())
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(0.5f, null);

			// Gets its own MissionReadService instance, separate from the missionReadService field
			// built below.
			presentReceiveService = new PresentReceiveService(new UserPresentDao(),
			                                                  new UserMonsterDao(),
			                                                    new AlbumMonsterDao(),
			                                                    new UserFoodDao(), 
			                                                  new CurrencyItemService(new OwnedCurrencyItemDao(),
			                                                                                  new SellCurrencyItemIdDao()),
			                                                    new MissionReadService(new UserMissionConfigService(new UserMissionConfigDao()),
				                                                                       new MissionService(new MissionSetLoopDao())));
			bannerDownloadService = new BannerDownloadService(new BannerDao());
			missionReadService = new MissionReadService(new UserMissionConfigService(new UserMissionConfigDao()),
			                                            new MissionService(new MissionSetLoopDao()));
			// Pushes the screen's base back-key action. Confirmation popups push their own action
			// on top and remove it with DeleteFirstBackKeyAction when a button is pressed.
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(delegate(){
				ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Home);
			});
			Initialize();
		}

		/// <summary>
		/// In a tutorial, the explanation starts first, and the coroutine holds the list request
		/// until it ends; the draw tutorial starts only after the list and any ads are shown.
		/// Outside a tutorial, the coroutine has nothing to wait for and calls its callback during
		/// StartCoroutine.
		/// </summary>
		void Initialize()
		{
			ShowOwnedStone();
			ownedGachaPoint.text = "{0}".Formats(ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.gachaPoint);
			if(tutorialGachaController.IsTutorial()) {
				tutorialGachaController.StartExplainTutorial(delegate() {
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
				});
			}
			StartCoroutine(WaitFinishingExplainTutorial(delegate() {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
				RequestGacha(delegate() {
					if(tutorialGachaController.IsTutorial()) {
						tutorialGachaController.StartGachaExecTutorial(gachaDisplayGroupPanelsController);
					}
					// The load indicator stays up across the list fetch, the banner download and
					// any advertisement playback, and is hidden only here.
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
				});
			}));
		}

		IEnumerator WaitFinishingExplainTutorial(System.Action onFinish)
		{
			if(tutorialGachaController.IsTutorial()) {
				// Polls once per frame. IsFinishExplainTutorial must become true at some point or
				// the gacha list is never requested.
				while(!tutorialGachaController.IsFinishExplainTutorial) {
					yield return null;
				}
			}
			onFinish();
		}

		void ShowOwnedStone()
		{
			// Starts the loop only once. Later calls do nothing, so a changed wallet appears in
			// the header at the loop's next 3-second tick and not right away.
			if (this.updateOwnedStoneCoroutine == null) {
				updateOwnedStoneCoroutine = StartCoroutine (UpdateOwnedStone ());
			}
		}

		IEnumerator UpdateOwnedStone(){
			// Loops for the component's lifetime. It re-reads the current user's wallet each time,
			// so it reflects any later user data renewal without being restarted.
			while (true) {
				long freeStone = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.freeStone;
				long paidStone = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.stone;
				ownedFreeStone.text = "{0}".Formats(freeStone);
				ownedPaidStone.text = "{0}".Formats(paidStone);
				yield return new WaitForSeconds (3);
			}
		}

		void RequestGacha(System.Action onSuccessAfter = null)
		{
			// Swaps a null callback for a no-op so the success paths can call it without checks.
			onSuccessAfter = onSuccessAfter ?? (() => {
				// 何もせず
			});

			new GachaApiRequest {
				ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<GachaResult>> (
					delegate(ApiRequest<ApiDataSimple<GachaResult>> res) {
						GachaResult entry = res.GetApiResponse ().Data.entry;
						// Keeps the server's displayTime from the list response. RequestGachaDraw
						// sends it back with every normal draw.
						displayTime = entry.displayTime;
						StartCoroutine(ShowGachaList(entry, onSuccessAfter));
					},
					delegate(ApiRequest<ApiDataSimple<GachaResult>> res) {
						// Hides the indicator that Initialize showed. Returning true lets the
						// common error handling run as well.
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
						return true;
					},
					null,
					delegate() {
						// 何もせず
					}
				),
			}.Send ();
		}

		IEnumerator ShowGachaList(GachaResult gachaResult, System.Action onSuccessAfter)
		{
			// Polls a local flag each frame until the banner download signals completion, then
			// builds the panels.
			var banners = gachaResult.banners;
			bool isLoadFinished = false;
			StartCoroutine(LoadBanners(banners, delegate() {
				isLoadFinished = true;
			}));
			while(!isLoadFinished) {
				yield return null;
			}
			ShowGachaListAfter(gachaResult, onSuccessAfter, gachaResult.advertisements);
		}

		void ShowGachaListAfter(GachaResult gachaResult, System.Action onSuccessAfter, List<Advertisement> advertisements)
		{
			// Each panel tap is routed to OnTapGachaPanel with that panel's gacha and banner.
			gachaDisplayGroupPanelsController.Initialize (gachaResult, 
			                                              delegate(Gacha gacha, Banner banner) {
				OnTapGachaPanel (gacha, banner);
			});
			if(advertisements.Count > 0) {
				// In a tutorial, advertisements are skipped entirely and the flow continues at
				// once.
				if(tutorialGachaController.IsTutorial()) {
					onSuccessAfter();
				} else {
					// While a story plays, the menu layout and indicator are hidden and the talk
					// balloon is made fully transparent. Afterwards the gacha layout and indicator
					// return and the balloon is tinted grey at half brightness.
					advertisementStoryPlayerController.OnFadeOutBeforePlay = delegate() {
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.None);
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
						characterTalkBalloonController.player.vertexColor = Color.clear;
					};
					advertisementStoryPlayerController.OnFadeOutAfterPlay = delegate() {
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.Gacha);
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
						characterTalkBalloonController.player.vertexColor = new Color(0.5f, 0.5f, 0.5f, 1f);
					};
					advertisementStoryPlayerController.Play(advertisements, delegate() {
						// Restarts Home BGM only if it is not already playing, so music that is
						// still running is not restarted.
						if(!AudioManager.IsPlaying(BGMKey.Home)) {
							AudioManager.PlayForBGMByBGMKey(BGMKey.Home);
						}
						onSuccessAfter();
					}, true);
				}
			} else {
				onSuccessAfter();
			}
		}


		IEnumerator LoadBanners(List<Banner> banners, System.Action onSuccessAfter)
		{
			// Waits one frame, so the download begins on the frame after the list response handler
			// has returned.
			yield return null;
			DownloadBannerResources (banners, onSuccessAfter);
		}

		void DownloadBannerResources(List<Banner> banners, System.Action onDownloadBannerResourcesAfter)
		{
			// Keeps only banners for which HasResource is false, so despite the variable name the
			// list holds banners still to download. For example, with three banners of which two
			// are cached, one is downloaded.
			var hasResourceBanners = banners.FilterNot (banner => 
				bannerDownloadService.HasResource (
					banner.id, banner.GetCategory (), banner.hash)
				);

			StartCoroutine(bannerDownloadService.DownloadResources (hasResourceBanners, null, null, onDownloadBannerResourcesAfter)); 
		}

		public void OnTapGachaPanel(Gacha gacha, Banner banner)
		{
			System.Action doDraw = delegate() {
				ShowGachaConfirm(gacha, banner);
			};

			var monstersCount = userMonsterDao.SelectMonsters().Count;
			var maxMonsterStockCount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.maxMonsterStockCount;
			// Only gachas that don't use stones are blocked by a full monster box. For example,
			// 100 owned with a maximum of 100 opens the overflow window. Stone gachas always go
			// straight to the confirmation.
			if(!gacha.tradePatternType.isUseStone() && monstersCount >= maxMonsterStockCount) {
				var window = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<OverMaxMonsterStockWindowController>(overMaxMonsterStockWindowPrefab);
				window.SetContextName("ガチャを引けません");
				// The overflow window receives doDraw. Whether the confirmation still opens
				// depends on that window.
				window.Open(doDraw);
			} else {
				doDraw();
			}
		}

		string GetGachaConfirmTitle(Gacha gacha)
		{
			return gacha.name;
		}

		string GetGachaConfirmMessage(Gacha gacha)
		{
			if(gacha.tradePatternType.GetMethod() == GachaTradePatternType.Method.Stone) {
				// Updates ownedAmount on the shared trade pattern object before it is formatted:
				// Stone counts the wallet total, PaidStoneOnce counts paid stone only, and other
				// methods keep whatever amount they already carry.
				gacha.tradePatternType.ownedAmount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.GetTotal();
				// 抽せん詳細の魔鉱石所持数を変更する
				ShowOwnedStone();

			} else if(gacha.tradePatternType.GetMethod() == GachaTradePatternType.Method.PaidStoneOnce) {
				gacha.tradePatternType.ownedAmount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.stone;
				// 抽せん詳細の魔鉱石所持数を変更する
				ShowOwnedStone();
			}
			return "{0}\n\n{1}：{2}　{3}\n（所持{4}　{5}）".Formats(
				gacha.description,
				(gacha.isFirst == true && !gacha.tradePatternType.IsCostFixed()) ? "初回": "1回",
				gacha.tradePatternType.name,
				FormatValueByTradePatternTypeMethod(gacha.tradePatternType.GetMethod(), gacha.GetTradePatternTypeRealCost()),
				gacha.tradePatternType.name,
				FormatValueByTradePatternTypeMethod(gacha.tradePatternType.GetMethod(), gacha.tradePatternType.ownedAmount)
			);
		}

		string FormatValueByTradePatternTypeMethod(GachaTradePatternType.Method method, long value)
		{
			switch(method) {
			case GachaTradePatternType.Method.GachaPoint:
			// Stone and gacha point amounts get digit grouping, so 12345 becomes "12,345".
			// Tickets, PaidStoneOnce and any other method fall through to plain formatting.
			case GachaTradePatternType.Method.Stone:
				// 整数値を3桁区切りのカンマ付きの文字列に変換
				return NumberUtil.ToStringWithComma(value);
			case GachaTradePatternType.Method.GachaTicket:
			default:
				return "{0}".Formats(value);
			}
		}

		string GetGachaConfirmQuestion(Gacha gacha)
		{
			return "{0}を使用してガチャを回しますか？".Formats(gacha.tradePatternType.name);
		}

		string GetGachaConfirmAborting(Gacha gacha)
		{
			return "<color=red>所持{0}が不足しているためガチャを回せません。</color>".Formats(gacha.tradePatternType.name);
		}

		void ShowGachaConfirm(Gacha gacha, Banner banner)
		{
			// The message is built before UserCanDraw is checked, so the ownedAmount refresh
			// inside it happens first.
			string title = GetGachaConfirmTitle(gacha);
			string message = GetGachaConfirmMessage(gacha);
			string context = string.Empty;
			System.Action<PopupWindowView> action;
			// There are three popup variants: a drawable gacha gets Summon/Cancel; an undrawable
			// stone gacha gets Yes/No, where Yes opens the payment window; anything else gets a
			// single OK with the back key blocked.
			if(gacha.UserCanDraw()) {
				context = GetGachaConfirmQuestion(gacha);
				action = delegate(PopupWindowView p) {
					p.AddAction(new PopupWindowAction(PopupWindowActionType.Summon, delegate(PopupWindowView view, GameObject content) {
						// Removes the back-key action pushed below, so the screen's base action is
						// on top again.
						ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
						gachaDisplayGroupPanelsController.UnLockSwipe();
						view.Dismiss();
						OnSubmitGacha(gacha, banner);
					}));
					p.AddAction(new PopupWindowAction(PopupWindowActionType.Cancel, delegate(PopupWindowView view, GameObject content) {
						ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
						gachaDisplayGroupPanelsController.UnLockSwipe();
						view.Dismiss();
					}));
					// Pressing back while the popup is open dismisses it and unlocks swiping
					// without drawing. Swiping stays locked for as long as the popup is shown.
					ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(delegate() { gachaDisplayGroupPanelsController.UnLockSwipe(); p.Dismiss(); });
					gachaDisplayGroupPanelsController.LockSwipe();
				};
			} else if(gacha.tradePatternType.isUseStone()) {
				context = "{0}\n{1}".Formats(GetGachaConfirmAborting(gacha), "<color=red>魔鉱石を購入しますか?</color>");
				action = delegate(PopupWindowView p) {
					p.AddAction(new PopupWindowAction(PopupWindowActionType.Yes, delegate(PopupWindowView view, GameObject content) {
						ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
						gachaDisplayGroupPanelsController.UnLockSwipe();
						view.Dismiss();
						OpenPaymentWindow();
					}));
					p.AddAction(new PopupWindowAction(PopupWindowActionType.No, delegate(PopupWindowView view, GameObject content) {
						ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
						gachaDisplayGroupPanelsController.UnLockSwipe();
						view.Dismiss();
					}));
					ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(delegate() { gachaDisplayGroupPanelsController.UnLockSwipe(); p.Dismiss(); });
					gachaDisplayGroupPanelsController.LockSwipe();
				};
			} else {
				context = GetGachaConfirmAborting(gacha);
				action = delegate(PopupWindowView p) {
					p.AddAction(new PopupWindowAction(PopupWindowActionType.OK, delegate(PopupWindowView view, GameObject content) {
						ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
						gachaDisplayGroupPanelsController.UnLockSwipe();
						view.Dismiss();
					}));
					// In this variant the back key is blocked instead of given a popup action, and
					// OK unblocks it.
					ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();
					gachaDisplayGroupPanelsController.LockSwipe();
				};
			}

			var window = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
			window.Initialize(title, "{0}\n\n{1}".Formats(message, context), PopupWindowStyle.NormalWithMiddleCenter);
			// Runs after Initialize and before Show, so the buttons and locks are in place by the
			// time the popup appears.
			action(window);
			window.Show(true);
		}

		void OnSubmitGacha(Gacha gacha, Banner banner)
		{
			if(tutorialGachaController.IsTutorial()) {
				// Each submit gets a new token. Retries of a normal draw reuse the token they were
				// given.
				RequestTutorialGachaDraw(gacha, GenerateRequestToken());
			} else {
				RequestGachaDraw(gacha, banner, GenerateRequestToken(), MaxRetryCount);
			}
		}

		void RequestTutorialGachaDraw(Gacha gacha, string token)
		{
			// Refreshes ownedAmount from the wallet so the request carries the current balance
			// alongside the real cost.
			if(gacha.tradePatternType.GetMethod() == GachaTradePatternType.Method.Stone) {
				gacha.tradePatternType.ownedAmount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.GetTotal();
				// ヘッダーの魔鉱石所持数を変更する
				ShowOwnedStone();
			} 
			if(gacha.tradePatternType.GetMethod() == GachaTradePatternType.Method.PaidStoneOnce) {
				gacha.tradePatternType.ownedAmount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.stone;
				// ヘッダーの魔鉱石所持数を変更する
				ShowOwnedStone();
			}
			new TutorialGachaDrawApiRequest (gacha.id,
			                         gacha.tradePatternType.GetMethod(), 
			                         gacha.tradePatternType.ownedAmount,
			                         gacha.GetTradePatternTypeRealCost(),
			                         token) {
				ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<GachaDrawResult>> (
					onSuccess: delegate(ApiRequest<ApiDataSimple<GachaDrawResult>> r) {
						GachaDrawResult entry = r.GetApiResponse().Data.entry;
						// Unlike a normal draw, this success path does not renew user data or
						// local monsters; it only stores the gacha and result under the tutorial
						// key for the director scene.
						ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<Gacha>(MemoryStorageManager.StorageKey.DrawingGacha, gacha);
						ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<GachaDrawResult>(MemoryStorageManager.StorageKey.TutorialGachaDrawResult, entry);

						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.5f, Color.black, delegate() {
							ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.GachaDirector);
						});
					},
					onBadReuqest: delegate(ApiRequest<ApiDataSimple<GachaDrawResult>> r) {
						var res = r.GetApiResponse().Error;
						// A not-found error sends the user back to the Title scene after the
						// dialog.
						if(res.IsDefined() && res == GachaDrawApiRequest.ErrorCodeNotFound) {
							string message = GachaDrawApiRequest.ErrorWordNotFound;
							ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", message, delegate(){
								ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
							});
							// 共通エラーハンドラが呼ばれないようにする
							return false;
						}
						return true;
					}) {
					UseRetry = true
				}
			}.Send();
		}

		void RequestGachaDraw(Gacha gacha, Banner banner, string token, int retryCount = 0)
		{
			if(gacha.tradePatternType.GetMethod() == GachaTradePatternType.Method.Stone) {
				gacha.tradePatternType.ownedAmount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.GetTotal();
				// ヘッダーの魔鉱石所持数を変更する
				ShowOwnedStone();
			} else if(gacha.tradePatternType.GetMethod() == GachaTradePatternType.Method.PaidStoneOnce) {
				gacha.tradePatternType.ownedAmount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.stone;
				// ヘッダーの魔鉱石所持数を変更する
				ShowOwnedStone();
			}
			new GachaDrawApiRequest(gacha.id,
			                        gacha.tradePatternType.GetMethod(), 
			                        gacha.tradePatternType.ownedAmount,
			                        gacha.GetTradePatternTypeRealCost(),
			                        token,
									displayTime) {
				ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<GachaDrawResult>> (
					onSuccess: delegate(ApiRequest<ApiDataSimple<GachaDrawResult>> r) {
						GachaDrawResult entry = r.GetApiResponse().Data.entry;
						// Renews local user data before ShowOwnedStone, so the polling loop can
						// pick up the new balance.
						SaveGachaDrawResult(entry);
						ShowOwnedStone();
						ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<Gacha>(MemoryStorageManager.StorageKey.DrawingGacha, gacha);
						ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<GachaDrawResult>(MemoryStorageManager.StorageKey.GachaDrawResult, entry);
						// Stores the banner id alongside the gacha and result so the GachaDirector
						// scene can read all three.
						ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<long>(MemoryStorageManager.StorageKey.DrawingGachaBanner, banner.id);
						missionReadService.ReserveUpdate();
						// ガチャを引いたことを記録
						ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(KPIManager.TrackTarget.GachaDrew, gacha.id);
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.5f, Color.black, delegate() {
							ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.GachaDirector);
						});
					},
					onBadReuqest: delegate(ApiRequest<ApiDataSimple<GachaDrawResult>> r) {
						var res = r.GetApiResponse().Error;
						if(res.IsDefined() && res == GachaDrawApiRequest.ErrorCodeNotFound) {
							ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", "更新されています", delegate(){
								// A not-found error reloads the Gacha scene, which fetches a fresh
								// list and a fresh displayTime.
								ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Gacha);
							});
							// 共通エラーハンドラが呼ばれないようにする
							return false;
						}
						if(retryCount > 0) {
							string title = "確認";
							string message = "通信エラーが発生しました。\nリトライしますか？";

							ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenConfirmPopupWindow(title, message, delegate() {
								// Retries with the same gacha, banner and token and one less
								// retry. Declining the popup ends the draw attempt.
								RequestGachaDraw(gacha, banner, token, retryCount - 1);
							}, null, false);
							// 共通エラーハンドラが呼ばれないようにする
							return false;
						}
						return true;
					}) {
					UseRetry = true
				}
			}.Send();
		}

		void SaveGachaDrawResult(GachaDrawResult gachaDrawResult)
		{
			// Replaces the current user with the one in the draw result before local monster and
			// album data are changed.
			ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew (gachaDrawResult.user);
			if(gachaDrawResult.gotUserMonsters.Count > 0) {
				// Only monsters not sent to the present box are added to the local store.
				userMonsterDao.AppendUserMonster (gachaDrawResult.gotUserMonsters
					.Filter (l => !l.isInPresentBox)
					.Map    (l =>  l.monster));
				var albumMonsterDao = new AlbumMonsterDao ();
				var albumMonsters = albumMonsterDao.SelectAll();
				// Album entries are marked owned for every monster drawn, including those in the
				// present box, matched by monster id. Monsters with no album entry are skipped,
				// and the album is saved once after the loop.
				gachaDrawResult.gotUserMonsters.ForEach (l => {
					var albumMonster = albumMonsters.FindOption (a => a.monster.id == l.monster.monster.id);
					if(albumMonster.IsDefined()) {
						albumMonster.Get().isOwned = true;
					}
				});
				albumMonsterDao.Save(albumMonsters);
			}
			// Runs even when nothing was drawn, so a present refresh is scheduled after every
			// successful normal draw.
			presentReceiveService.ReserveUpdate();
		}

		string GenerateRequestToken()
		{
			// Formats a new GUID as 32 hex digits without hyphens and passes it through
			// ToMD5HexDigest, giving each submit its own token.
			return System.Guid.NewGuid().ToString("N").ToMD5HexDigest();
		}

		void RenderBannerInformation(Banner banner)
		{
			// Sets the character emote even in a tutorial, where no banner messages are played.
			characterTalkBalloonController.SetCharacterEmote (1, true);
			if(tutorialGachaController.IsTutorial()) {
				return;
			} 
			banner.GetMessages().ForEach(messages => {
				if(messages.Count > 0) {
					// Each non-empty message group is handed to PlayBannerMessage as its first
					// message plus the rest. Empty groups are skipped.
					BannerMessage current = messages.FirstOption().Get();
					List<BannerMessage> others = messages.Skip(1).ToList();
					PlayBannerMessage(current, others);
				}
			});
		}

		/// <summary>
		/// Plays messages as a chain: each balloon's completion callback starts the next one with
		/// the list shortened by one. For example, with messages A, B and C, A and B show the next
		/// arrow, C does not, and after C the voice stops and the balloon closes.
		/// </summary>
		void PlayBannerMessage(BannerMessage current, List<BannerMessage> others) 
		{
			// A null voiceId shows the text with no voice clip.
			if(current.voiceId != null) {
				var clip = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadLineaVoice(current.voiceId);
				AudioManager.PlayForVoice(clip);
			}
			characterTalkBalloonController.DisplayOn(
				null, 
				current.timeline,
				current.body,
				delegate() {
				if(others.Count > 0) {
					BannerMessage next = others.FirstOption().Get();
					List<BannerMessage> nextOthers = others.Skip(1).ToList();
					PlayBannerMessage(next, nextOthers);
				} else {
					AudioManager.StopVoice();
					talkBalloonNextArrow.gameObject.SetActive(false);
					characterTalkBalloonController.DisplayOff();
				}
			});
			// The next arrow is played only when more messages follow the current one.
			if(others.Count > 0) {
				talkBalloonNextArrow.Play();
			}
		}

		public void OpenPaymentWindow()
		{
			// The first callback does nothing; the second loads the Title scene.
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPaymentWindow(delegate() {
			}, delegate() {
				ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
			});
		}
	}
}
