/*
 * Runs the date top screen. It builds its DAOs and services and loads a monster list in date mode.
 * When a card is picked, it fills the profile panel, love level, gauge and skill icons, and loads
 * that monster's emote data asynchronously. A coroutine polls for that data and hands it to the
 * emote player. When a date is confirmed, it sends a finish request. On success it writes the
 * result into local stores, records KPI tracks and fades into the date talk scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Tutorial.SubTutorial.SkillHeart;
using Selririx.Moefan.Controllers.Tutorial.SubTutorial.Date;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Services;

namespace Selririx.Moefan.Controllers.Date {
/// <summary>
/// Initialize must run before any other member is used, because the list callbacks and OnSelect
/// depend on the DAOs, services and user it sets.
/// </summary>
public class DateTopStageController : SelririxMonoBehaviour {

	//iOS 7.1系バグ対策
	public Vector2 favoriteMarkLocalPosition = new Vector2(-1f, 5f);

	/// <summary>
	/// Passed together with favoriteMarkLocalPosition to every list cell once the list has loaded.
	/// </summary>
	public Vector2 favoriteMarkSizeDelta = new Vector2(60.44f, 62.81f);
	
	/// <summary>
	/// Supplies the cells; OnSelectDefault picks Cells[0], so the list needs at least one cell when
	/// the first init callback fires.
	/// </summary>
	[SerializeField]
	public UserMonsterListController listController;

	[SerializeField]
	public Text monsterName;

	[SerializeField]
	public UserMonsterCellController userMonsterCellController;

	[SerializeField]
	public Text loveLevel;

	[SerializeField]
	public Text nextLovelevelRestLoveExp;

	[SerializeField]
	public GameObject loveLevelMax;

	[SerializeField]
	public Slider loveExpGauge;

	[SerializeField]
	public ScrollRect profileScrollRect;

	[SerializeField]
	public Text decriptionText;

	/// <summary>
	/// Shows the user's date points as hearts; set once in InitializeInformation.
	/// </summary>
	[SerializeField]
	public DatePointHeartsController datePointHeartsController;

	[SerializeField]
	public Text datePointText;

	/// <summary>
	/// Fed by MonitorEmoteData, never directly by ReadEmote.
	/// </summary>
	[SerializeField]
	public EmotePlayer emotePlayer;

	/// <summary>
	/// Started from the list init callback only when the date tutorial is finished and a
	/// skill-heart monster exists.
	/// </summary>
	[SerializeField]
	public SubTutorialSkillHeartController subTutorialSkillHeartController;

	[SerializeField]
	public SubTutorialDateController subTutorialDateController;

	/// <summary>
	/// Skill slots are filled by index from wum.Skills, so slot i shows skill i.
	/// </summary>
	[SerializeField]
	public SkillIconCellController skill1CellController;

	[SerializeField]
	public SkillIconCellController skill2CellController;

	[SerializeField]
	public SkillIconCellController skill3CellController;

	/// <summary>
	/// Leader skill slot, filled separately from the three regular slots.
	/// </summary>
	[SerializeField]
	public SkillIconCellController leaderSkillCellController;

	/// <summary>
	/// Also reached through the Android back key action registered after the list loads.
	/// </summary>
	[SerializeField]
	public ReturnButtonController returnButtonController;

	/* privates */
	
	private readonly string SelectedTimeLineLabelDefault = "嬉しい";
	
	/// <summary>
	/// Timeline label used when the selected monster's love level satisfies IsMyWife; otherwise the
	/// default label is used.
	/// </summary>
	private readonly string SelectedTimeLineLabelMyWife = "告白";

	/// <summary>
	/// Hand-off buffer between the ReadEmote callback, which writes it, and MonitorEmoteData, which
	/// loads and clears it; null means nothing pending.
	/// </summary>
	private byte[] bytes;

	/// <summary>
	/// Guards every write to bytes and the load-and-clear in the coroutine.
	/// </summary>
	private object lockObject = new object();

	/// <summary>
	/// Taken from UserDataManager once in Initialize; InitializeInformation and Validation read
	/// datePoint from it.
	/// </summary>
	private User user;
	
	/// <summary>
	/// Stays null until the first OnSelect; Validation refuses to date while it is null.
	/// </summary>
	private UserMonster selectedMonster;
	
	/// <summary>
	/// Kept so the previous card can be deselected on the next selection.
	/// </summary>
	private UserMonsterCellController selectedCellController;
	
	// DAO
	
	private SubTutorialStatusDao subTutorialStatusDao;
	
	/// <summary>
	/// The same instance is handed to PresentReceiveService, so both work through one DAO object.
	/// </summary>
	private UserMonsterDao userMonsterDao;
	
	private DateFinishResultDao dateFinishResultDao;
	
	private AlbumMonsterDao albumMonsterDao;
	
	private UserRaceCollectionDao userRaceCollectionDao;

	/// <summary>
	/// Loaded once; MonitorEmoteData reads the emote bust scale from it.
	/// </summary>
	private Configuration configuration;
	
	// サービス
	
	private UserMonsterLocalInfoService userMonsterLocalInfoService;

	/// <summary>
	/// Only told to ReserveUpdate when date rewards went to the present box.
	/// </summary>
	private PresentReceiveService presentReceiveService;
	
	private MissionReadService missionReadService;
	
	/* methods */

	// Use this for initialization
	void Start () {
		// Sets the global menu to the date layout before anything on this screen is built.
		ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.Date);

		Initialize();
	}

	private void Initialize() {
		// DAOの初期化
		userMonsterDao = new UserMonsterDao();
		subTutorialStatusDao = new SubTutorialStatusDao();
		dateFinishResultDao = new DateFinishResultDao();
		albumMonsterDao = new AlbumMonsterDao();
		userRaceCollectionDao = new UserRaceCollectionDao();

		// サービスの初期化
		var userMissionConfigService = new UserMissionConfigService(new UserMissionConfigDao());
		// Both mission services exist only to build missionReadService.
		var missionService = new MissionService (new MissionSetLoopDao ());
		missionReadService = new MissionReadService(userMissionConfigService, missionService);
		userMonsterLocalInfoService = new UserMonsterLocalInfoService();
		// Shares userMonsterDao, albumMonsterDao and missionReadService with this controller
		// rather than creating its own.
		presentReceiveService = 
			new PresentReceiveService(new UserPresentDao(), userMonsterDao, albumMonsterDao, new UserFoodDao(), 
			                          new CurrencyItemService(new OwnedCurrencyItemDao(), new SellCurrencyItemIdDao()),
			                          missionReadService);
		configuration = new ConfigurationDao().LoadOrException();
		user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
		
		// Needs user, so it must follow the assignment above.
		this.InitializeInformation();

		// モンスタリストをイニシャライズ

		this.listController.Initialize (UserMonsterListController.FilterMode.Date, 
		                                () => {
			
			// First callback: decides which tutorial or placement to show, then selects the top
			// card and starts emote polling.
			SubTutorialStatus subTutorialStatus = this.subTutorialStatusDao.LoadOrNew();

			// The date tutorial takes priority. The skill-heart tutorial is considered only after
			// it is finished. The Tapjoy placement is shown only when neither tutorial starts
			// here.
			if(!subTutorialStatus.finishedDate) {
				/* サブチュートリアルの進行状況が「デート」未完了であるならば、デートのサブチュートリアル始動*/
				this.subTutorialDateController.StartSubTutorial();
			} else {
				bool startedSkillHeartTutorial = false;
				if(!subTutorialStatus.finishedSkillHeart) {
					/* サブチュートリアルの進行状況が「萌えハートのスキル」未完了であり、かつプレイヤーが「萌えハートのスキル」を持つモンスターを一体以上保持しているならば、
					 * 「萌えハートのスキル」のサブチュートリアル始動*/
					var deckUserMonster = this.userMonsterDao.Find((UserMonster um) => { return um.monster.IsCategorySkillHeartOrAllSkillHeart(); });
					// Find yields an option; defined means at least one owned monster has a
					// skill-heart category skill.
					if(deckUserMonster.IsDefined()) {				
						this.subTutorialSkillHeartController.StartSubTutorial();
						startedSkillHeartTutorial = true;
					}
				}

				if(!startedSkillHeartTutorial) {
					//Tapjoyサービス：リッチメディア起動判定キャッシュ付き
					ApplicationSelririxMonoBehaviour<TapjoyPlacementManager>.Instance.ShowPlacementByCache(TapjoyPlacementManager.PlacementNames.DateTop);
				}
			}

			// Runs after the tutorial decision, so a tutorial starts with the top card already
			// selected.
			this.OnSelectDefault();

			// Started after OnSelectDefault has requested the first emote, and keeps polling for
			// as long as the component runs the coroutine.
			StartCoroutine(MonitorEmoteData());
		},
		                                () => {
			// モンスタリストがロードされた後に呼ばれる
			
			// デートでは「お気に入りマーカー」を出して良い前提
			foreach (UserMonsterCellController cell in this.listController.Cells) {
				// Second callback, after the list loads: each cell is redrawn with protect marks
				// off.
				cell.MarkableProtect = false;
				cell.UpdateMark();
				//iOS 7.1系バグ対策
				cell.SetFavoriteMarkView(favoriteMarkLocalPosition, favoriteMarkSizeDelta);
			}

			// Registers the back key to return to the home scene, like the return button.
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => {
				this.returnButtonController.ReturnHomeScene();
			});
		},
		                                (UserMonsterCellController monsterCellController) => {
			// OnSelect、モンスターカードが押されたら呼ばれる
			this.OnSelect(monsterCellController);
		});
	}

	/// <summary>
	/// Fills placeholder profile text before any selection. Date points come from user, e.g.
	/// datePoint 3 gives three hearts and "あと3回".
	/// </summary>
	private void InitializeInformation() {
		this.monsterName.text = string.Empty;
		this.loveLevel.text = "0";
		this.nextLovelevelRestLoveExp.text = string.Format ("あと {0}", 0);
		this.decriptionText.text = string.Empty;

		this.datePointHeartsController.SetDatePoints (this.user.datePoint);
		this.datePointText.text = string.Format ("あと{0}回", this.user.datePoint);
	}

	/// <summary>
	/// Called for the default selection and for every tapped card.
	/// </summary>
	private void OnSelect (UserMonsterCellController monsterCellController) {
		// モンスターカードの選択
		// 1.モンスターカードリストの各モンスターカードの選択者側プロパティを解除
		// 2.押されたモンスターカードを選択状態にする.
		if (this.selectedCellController != null) {
			// Only one card is selected at a time; the first call has nothing to clear.
			this.selectedCellController.Selected = false;
		}
		this.selectedCellController = monsterCellController;
		this.selectedCellController.Selected = true;

		WrappedUserMonster wum = monsterCellController.WrappedUserMonster;
		this.selectedMonster = wum.UserMonster;;

		// キャラプロフィールの更新
		this.monsterName.text = "{0}".Formats (this.selectedMonster.monster.name);
		// The large preview cell shows the same wrapped monster with both marks off and rarity as
		// its info.
		this.userMonsterCellController.SetMonster (wum);
		this.userMonsterCellController.LoadImage ();
		this.userMonsterCellController.MarkableProtect = false;
		this.userMonsterCellController.MarkableFavorite = false;
		this.userMonsterCellController.InfoType = UserMonsterCellController.Info.Rarity;
		this.userMonsterCellController.UpdateMark ();
		this.userMonsterCellController.UpdateInfo ();
		// Reads selectedMonster, so it must come after that field is set.
		this.SetLoveLevel();
		this.nextLovelevelRestLoveExp.text = string.Format ("あと {0}", wum.GetCurrentRemainExpToNextLoveLevel());
		this.SetLoveExpGaugeValue (monsterCellController);
		// A value of 1.0 scrolls the profile text back to the top for each new selection.
		this.profileScrollRect.verticalNormalizedPosition = 1.0f;
		this.decriptionText.text = this.selectedMonster.monster.description;

		// スキルセットの更新
		List<SkillIconCellController> skillIconCellControllers = new List<SkillIconCellController> () {
			this.skill1CellController,
			this.skill2CellController,
			this.skill3CellController
		};
		// All four slots, including the leader slot, are reset first so icons from the previous
		// monster never remain. A null entry in skills leaves its slot reset.
		List<SkillIconCellController> skillIconCellsForReset = new List<SkillIconCellController> () {
			this.skill1CellController,
			this.skill2CellController,
			this.skill3CellController,
			this.leaderSkillCellController
		};

		foreach (var cell in skillIconCellsForReset) {
			cell.Reset();
		}
		List<UserSkill> skills = wum.Skills;
		for (int i = 0; i < skills.Count; i++) {
			if (skills[i] != null) {
				skillIconCellControllers[i].SetSkill(skills[i]);
			}
		}
		Option<UserSkill> leaderSkill = wum.LeaderSkill;
		if (leaderSkill.IsDefined()) {
			this.leaderSkillCellController.SetSkill(leaderSkill.Get());
		}

		// Only starts the load; the emote changes when the coroutine next finds the bytes, up to
		// about 0.3 s later.
		this.ReadEmote(selectedMonster.monster.GetImageId());
	}

	private void OnSelectDefault () {
		// これを呼べば一番上のキャラクターを選んで始めた状態にできる
		this.OnSelect (this.listController.Cells [0]);
	}

	/// <summary>
	/// Polling loop: it loads pending bytes into the emote player, applies the bust scale and picks
	/// the timeline label.
	/// </summary>
	private IEnumerator MonitorEmoteData () {

		while (true) {
			if (this.bytes != null) {
				lock (lockObject) {
					this.emotePlayer.LoadData (this.bytes);
					this.emotePlayer.bustScale = this.configuration.EmoteBustActionScale;
					// Uses the monster selected when the data is consumed, not when it was
					// requested.
					if (this.selectedMonster.currentLoveLevel.IsMyWife ()) {
						this.emotePlayer.mainTimelineLabel = SelectedTimeLineLabelMyWife;
					} else {
						this.emotePlayer.mainTimelineLabel = SelectedTimeLineLabelDefault;
					}
					// Clearing marks the buffer as consumed so the same data is not loaded again
					// on the next tick.
					this.bytes = null;
				}
			}

			yield return new WaitForSeconds (0.3f);
		}
	}

	/// <summary>
	/// Each callback replaces any unconsumed buffer, so if two loads finish before a poll, only the
	/// later-arriving one is played.
	/// </summary>
	private void ReadEmote (long imageId) {
		ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.AnSyncReadEmote (
			imageId,
			false, 
			(byte[] b) => {
				lock (lockObject) {
					this.bytes = b;
				}
			}
		);
	}

	/// <summary>
	/// Level 5 or higher shows only the max marker. Below that, the number is shown, e.g. level 3
	/// shows "3" with the remaining-exp text.
	/// </summary>
	private void SetLoveLevel() {
		if (this.selectedMonster.currentLoveLevel.level >= 5) {
			this.loveLevel.gameObject.SetActive(false);
			this.nextLovelevelRestLoveExp.gameObject.SetActive(false);
			this.loveLevelMax.gameObject.SetActive(true);
		}else {
			this.loveLevel.gameObject.SetActive(true);
			this.nextLovelevelRestLoveExp.gameObject.SetActive(true);
			this.loveLevelMax.gameObject.SetActive(false);
			this.loveLevel.text = string.Format ("{0}", this.selectedMonster.currentLoveLevel.level);
		}
	}

	/// <summary>
	/// Defaults to a full gauge, range 0 to 1 with value 1, used when NextLoveLevel is empty and
	/// Each runs nothing. Otherwise the range runs between the two level thresholds, e.g.
	/// thresholds 100 and 250 with loveExp 160 fill 60 of 150, i.e. 40%.
	/// </summary>
	private void SetLoveExpGaugeValue(UserMonsterCellController monsterCellController) {
		WrappedUserMonster wum = monsterCellController.WrappedUserMonster;
		
		var nowLoveLevel = wum.UserMonster.currentLoveLevel;
		var nextLoveLevel = wum.UserMonster.NextLoveLevel;
		
		this.loveExpGauge.minValue = 0;
		this.loveExpGauge.maxValue = 1;
		this.loveExpGauge.value = 1;
		
		nextLoveLevel.Each((MonsterLoveLevel l) => {
			var loveExp = wum.UserMonster.loveExp;
			
			this.loveExpGauge.minValue = nowLoveLevel.exp;
			this.loveExpGauge.maxValue = l.exp;
			
			this.loveExpGauge.value = loveExp;
			
			var temp = this.loveExpGauge.value;
			this.loveExpGauge.value = Mathf.Min(loveExp, l.exp);
			this.loveExpGauge.value = temp;
		});
	}

	/// <summary>
	/// Sends nothing unless Validation passes.
	/// </summary>
	public void OnDateExec () {
		// デートを実行するとそのままその場で●●との部屋が開始される
		// ここで通信をして、成功したら●●との部屋が開始される
		// 条件は、デートポイントが1以上あること
		
		if (!this.Validation()) return;
		ExecuteDateEnterSpot ();
	}

	private void ExecuteDateEnterSpot() {
		// Sends the monster id, its current love exp and a fresh token: a GUID in "N" format
		// passed through ToMD5HexDigest.
		DateTransactionFinishApiRequest apiRequest = new DateTransactionFinishApiRequest (
			this.selectedMonster.id,
			this.selectedMonster.loveExp,
			System.Guid.NewGuid().ToString("N").ToMD5HexDigest()
		);
		ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<DateFinishResult>> handler = 
			new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<DateFinishResult>> ((ApiRequest<ApiDataSimple<DateFinishResult>> res) => {
			// 成功処理
				ApiDataSimple<DateFinishResult> body = res.GetApiResponse().Data;
				// The success path below updates local data in order and only then changes scene.
				var dateFinishResult = body.entry;
				
				// プレイヤー情報、デート結果情報をローカルに反映させる
				dateFinishResultDao.Save(dateFinishResult);
				// Replaces the current user with the server's post-date user.
				ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(dateFinishResult.afterUser);
				List<UserMonster> additionalUserMonsters = new List<UserMonster>();
				// デート相手のモンスターは消えているので削除、
				// 上げた後のモンスターは追加する
				this.userMonsterDao.DeleteById(dateFinishResult.beforeUserMonster.id);
				// The dated monster's old record is deleted above and its updated record is queued
				// for the batch append at the end.
				additionalUserMonsters.Add(dateFinishResult.afterUserMonster);
				// ボーナスで増えたモンスターのうち、プレゼントボックスに入っていないものは追加する
				additionalUserMonsters.AddRange(dateFinishResult.treasureUserMonsters
				                                .Filter((GotUserMonster l) => { return !l.isInPresentBox; })
				                                .Map((GotUserMonster l) => { return l.monster; }));
				
				// 1件ずつ取得すると処理が遅くなるのでまずはすべて取得
				var albumMonsters = albumMonsterDao.SelectAll();
				
				// 取得したボーナスはアルバムに登録
				dateFinishResult.treasureUserMonsters.ForEach((l) =>
				                                              {
					// Album entries match on the monster master id; bonus monsters with no album
					// entry are skipped.
					var target = albumMonsters.FindOption((a) => { return a.monster.id == l.monster.monster.id; });
					if (target.IsDefined())
						target.Get().isOwned = true;
				});
				
				// ボーナス再挑戦での周回したサージ・結晶体のアルバムへの登録処理
				dateFinishResult.gotBonuses.ForEach((b) =>
				                                    {
					// Same album marking for monsters inside each gotBonuses entry.
					b.UserMonster.ForEach((l) =>
					                      {
						var target = albumMonsters.FindOption((a) => { return a.monster.id == l.monster.monster.id; });
						if (target.IsDefined())
							target.Get().isOwned = true;
					});
				});
				
				// Written once after both marking passes, using the list loaded in one SelectAll.
				albumMonsterDao.Save(albumMonsters);
				
				// Records the new love level for the dated monster's race.
				userRaceCollectionDao.RegisterMaxLoveLevel(dateFinishResult.afterUserMonster.monster.race, dateFinishResult.afterUserMonster.currentLoveLevel.level);
				
				// デートした時刻を記録
				this.userMonsterLocalInfoService.SetLastDatedTime(dateFinishResult.afterUserMonster.id, DateTime.Now);
				
				// もしプレゼントボックスに入ったモンスターがあればそういうフラグを立てる
				bool hasUserMonsterInPresentBox = dateFinishResult.treasureUserMonsters.Exists((GotUserMonster l) => { return l.isInPresentBox; });
				// Only asks for a present refresh when at least one treasure monster went to the
				// present box.
				if (hasUserMonsterInPresentBox) {
					presentReceiveService.ReserveUpdate();
				}
				
				// ミッションは取りあえずフラグだけ立てる
				missionReadService.ReserveUpdate();
				
				// 取得したモンスターのうち、プレゼントボックスに入っていないものは普通に登録する
				dateFinishResult.gotBonuses.ForEach((GotBonus b) => {
					// Each bonus monster either triggers a present refresh or joins the batch
					// appended below.
					b.UserMonster.Each ((GotUserMonster bum) => {
						if (bum.isInPresentBox) {
							presentReceiveService.ReserveUpdate ();
						}else {
							additionalUserMonsters.Add (bum.monster);
						}
					});
				});
				// 上でまとめて登録
				userMonsterDao.AppendUserMonster(additionalUserMonsters);
				// Taken from selectedMonster, which still refers to the pre-date record.
				long monsterId = this.selectedMonster.monster.id;
				// KPI測定 デート開始
				ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(KPIManager.TrackTarget.DateStart, monsterId);
				
				// KPI測定 デートレベルアップ
				bool lvup = dateFinishResult.afterUserMonster.currentLoveLevel.level > dateFinishResult.beforeUserMonster.currentLoveLevel.level;
				// The track is chosen by the level before the date, e.g. 2 to 3 records
				// DateLevelUp2to3. Levels outside 1 to 4 record nothing.
				if (lvup) {
					switch (dateFinishResult.beforeUserMonster.currentLoveLevel.level) {
					case 1:
						ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(KPIManager.TrackTarget.DateLevelUp1to2, monsterId);
						break;
					case 2:
						ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(KPIManager.TrackTarget.DateLevelUp2to3, monsterId);
						break;
					case 3:
						ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(KPIManager.TrackTarget.DateLevelUp3to4, monsterId);
						break;
					case 4:
						ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(KPIManager.TrackTarget.DateLevelUp4to5, monsterId);
						break;
					}
				}
				
				// The scene changes only after every local update above has run.
				this.ExecuteDate();
			}, ((ApiRequest<ApiDataSimple<DateFinishResult>> res) => {
			// エラーコードチェック
			// デートポイントが足りない時は確認ポップアップを表示する
				string error = res.GetApiResponse().Error;
				// For a date-point shortage it opens a confirm dialog and returns false. Any other
				// error returns true, leaving handling to the request handler.
				if (error == DateTransactionFinishApiRequest.ErrorCodeShortageDatePoint) {
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", DateTransactionFinishApiRequest.ErrorWordShortageDatePoint);
					return false;
				}
				return true;
			})
			);
		// The handler is fully configured before it is attached and the request is sent.
		handler.UseRetry = true;
		apiRequest.ApiRequestHandler = handler;
		apiRequest.Send();
	}

	/// <summary>
	/// Fades to white over 1 second, then loads the date talk scene in the fade callback.
	/// </summary>
	private void ExecuteDate() {
		ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut (1.0f, Color.white, () => {
			ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.SceneManager>.Instance.Load(SceneNames.DateTalk);
		});
	}

	/// <summary>
	/// Checks the selection first, then date points, using the user snapshot; the server can still
	/// reject a shortage through the error path above.
	/// </summary>
	private bool Validation () {
		// 対象キャラが選択されていない場合はエラーとする（フロント側チェック）
		if (this.selectedMonster == null) {
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow ("エラー" , "キャラクターが選択されていません。");
			return false;
		}
		// デートポイント足りない時はエラーとする（フロント側チェック）
		if (this.user.datePoint <= 0) {
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow ("エラー" , "デートポイントが足りません。\nクエストに行ってデートポイントを集めよう。");
			return false;
		}
		
		return true;
	}
}

}
