/*
 * Hidden debug panel that opens after the pointer passes through a sequence of rectangles given in
 * a 1920x1080 reference space, and then serves button handlers that show and reset stored account
 * and progress data, switch the server connection target, change the frame rate and load scenes.
 * Update advances gestureProgress only while the panel is closed; ShowDebugMode and EndDebugMode
 * switch isDebugMode and the panel together. The DAOs used by ShowDebugMode and
 * ResourceVersionDown are created in Start, so those handlers rely on Start having run.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;


namespace Selririx.Moefan.Utils
{
	public class SelririxDebug : SelririxMonoBehaviour {

		private float WINDOW_SIZE_WIDTH = 1920;
		private float WINDOW_SIZE_HEIGHT = 1080;

		//デバッグモード起動コマンド
		//右上、左下、右下、左下の順番にタップする
		//タップ座標は1920:1080として
		public Rect[] grestureRect;

		/// <summary>
		/// Index of the next rectangle in grestureRect that the pointer must enter; it returns to 0
		/// on release and when the panel closes.
		/// </summary>
		private int gestureProgress = 0;

		private bool isDebugMode = false;
		private float pressTime = 0;

		public GameObject debugWindow;
		public GameObject statusViewPrefab;
		private GameObject _statusViewObject = null;
		//セーブデータテキスト
		public Text userSaveDataText;

		// 通信先名
		public Text connectTypeText;

		public GameObject changeBattleSpeedPrefab;
		public GameObject changeAccountPrefab;

		Selririx.Moefan.Data.Dao.AccountDao accountDao;
		Selririx.Moefan.Data.Dao.StoryReadDao storyReadDao;
		Selririx.Moefan.Data.Dao.ResourceDownloadPlanDao resourceDownloadPlanDao;
		Selririx.Moefan.Data.Dao.UserMissionConfigDao userMissionConfigDao;

		public void Start(){
			accountDao = new Selririx.Moefan.Data.Dao.AccountDao ();
			storyReadDao = new Selririx.Moefan.Data.Dao.StoryReadDao ();
			resourceDownloadPlanDao = new ResourceDownloadPlanDao ();
			userMissionConfigDao = new Selririx.Moefan.Data.Dao.UserMissionConfigDao ();
		}
		
		// Update is called once per frame
		public void Update () {

			if( !isDebugMode ) {

				// Because a release resets progress, the whole sequence must be traced in one
				// continuous press; each frame the button is held, at most one step advances.
				if( Input.GetMouseButton(0) ) {

					//デバッグ画面表示条件が入力されてなければ何もしない
					if( grestureRect.Length == 0 ) {
						return;
					}

					Vector2 pos = FormatScreenSize(Input.mousePosition);

					// Once the last rectangle is reached, isDebugMode turns true and this branch
					// stops running, so the index never reaches the array length here.
					if( CheckJudgePos( pos, grestureRect[gestureProgress] ) ) {
						gestureProgress++;

						if( gestureProgress >= grestureRect.Length ) {
							ShowDebugMode();
						}
					}

				}else if(Input.GetMouseButtonUp(0) ){
					gestureProgress = 0;
				}

			}


		}

		public void ShowDebugMode(){
			isDebugMode = true;
			debugWindow.SetActive(true);

			userSaveDataText.gameObject.SetActive( true );

			// A missing account falls back to a new Account, and the user id shows 0 when no
			// current user is set.
			Selririx.Moefan.Models.Entities.Account account = accountDao.Load().GetOrElse( new Selririx.Moefan.Models.Entities.Account() );

			long id = 0;
			//セーブデータ、セーブデータチェック
			if(UserDataManager.Instance.CurrentUser != null){
				id = UserDataManager.Instance.CurrentUser.id;
			}


			//ミッションバージョン
			//リソースバージョン
			long missionVersion = userMissionConfigDao.LoadOrNew().latestVersion;

			userSaveDataText.text = string.Format( "UserName:\n {0}\n\nPassword:\n {1}\n\nUserId:\n {2}\n\nResourceVer:\n {3}\n\nMissionVer:\n {4}\n\nAccessToken:\n {5}\n\nRefreshToken:\n {6}", account.username, account.password, id, account.resourceVersion, missionVersion, account.accessToken , account.refreshToken);

			UpdateConnectTypeInfo();

		}

		/// <summary>
		/// Also resets gestureProgress, so the gesture must be repeated to reopen the panel.
		/// </summary>
		public void EndDebugMode(){
			userSaveDataText.gameObject.SetActive( false );
			debugWindow.SetActive(false);
			isDebugMode = false;
			gestureProgress = 0;
		}

		/// <summary>
		/// Deletes five stored records, then closes the panel.
		/// </summary>
		public void ResetFlag(){

			{

				NoticeStatusDao storage = new NoticeStatusDao();
				storage.Delete();
			}

			{
				StoryReadDao storage = new StoryReadDao();
				storage.Delete();
			}

			{
				SubTutorialStatusDao storage = new SubTutorialStatusDao();
				storage.Delete();
			}

			{
				UserMissionConfigDao storage = new UserMissionConfigDao();
				storage.Delete();
			}

			{
				MissionSetLoopDao storage = new MissionSetLoopDao();
				storage.Delete();
			}

			EndDebugMode();

		}


		public void ShowStatusView()
		{
			// Only one status view exists at a time; further calls do nothing until
			// DestroyStatusView clears the reference.
			if (_statusViewObject == null) {
				_statusViewObject = GameObject.Instantiate(statusViewPrefab) as GameObject;
				_statusViewObject.transform.SetParent(this.transform, false);

				EndDebugMode();
			}
		}
		public void DestroyStatusView()
		{
			if (_statusViewObject != null) {
				GameObject.Destroy(_statusViewObject);
				_statusViewObject = null;
			}
		}

		public void TutorialEnd() {
			TutorialFinishApiRequest apiRequest = new TutorialFinishApiRequest();
			// On success the current user is renewed from the response entry; the second callback
			// always returns true and the third argument is null.
			apiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<User>>(
				(ApiRequest<ApiDataSimple<User>> r) =>
				{
					UserDataManager.Instance.Renew(r.GetApiResponse().Data.entry);
				},
				(ApiRequest<ApiDataSimple<User>> a) => {
					return true; 
				},null
			);
			apiRequest.Send();
		}

		public void ChangeAccount()
		{
			GlobalMenuManager.Instance.OpenOverlay<DebugOldAccounts>(this.changeAccountPrefab);
			EndDebugMode();
		}

		/// <summary>
		/// 通信先を変える
		/// </summary>
		public void ChangeConnectType(){

			Selririx.Moefan.Data.Dao.ConnectSettingDao dao = new Selririx.Moefan.Data.Dao.ConnectSettingDao();
			Option<Selririx.Moefan.Data.Dao.ConnectSetting> option = dao.Load();

			Selririx.Moefan.Data.Dao.ConnectType nowType = Selririx.Moefan.Data.Dao.ConnectType.Stage;

			if( option.IsDefined() ) {
				// The stored name is parsed ignoring case; a missing setting counts as Stage, so
				// the first press selects _Debug.
				nowType = (Selririx.Moefan.Data.Dao.ConnectType)Enum.Parse( typeof(Selririx.Moefan.Data.Dao.ConnectType), option.Get().connectType, true);
			}

			//次の通信先を決める
			switch( nowType ) {
			// Cycles Stage, _Debug, Debug2, Test, Release and back to Stage.
			case Selririx.Moefan.Data.Dao.ConnectType.Stage:
				nowType = Selririx.Moefan.Data.Dao.ConnectType._Debug;
				break;
			case Selririx.Moefan.Data.Dao.ConnectType._Debug:
				nowType = Selririx.Moefan.Data.Dao.ConnectType.Debug2;
				break;
			case Selririx.Moefan.Data.Dao.ConnectType.Debug2:
				nowType = Selririx.Moefan.Data.Dao.ConnectType.Test;
				break;
			case Selririx.Moefan.Data.Dao.ConnectType.Test:
				nowType = Selririx.Moefan.Data.Dao.ConnectType.Release;
				break;
			case Selririx.Moefan.Data.Dao.ConnectType.Release:
				nowType = Selririx.Moefan.Data.Dao.ConnectType.Stage;
				break;
			}
			
			// 変更された通信先を保存する
			dao.SaveByConnectType( nowType );
			
			UpdateConnectTypeInfo();

		}

		// 現在の通信タイプを画面上に表示する
		private void UpdateConnectTypeInfo() {

			Selririx.Moefan.Data.Dao.ConnectSettingDao dao = new Selririx.Moefan.Data.Dao.ConnectSettingDao();
			Option<Selririx.Moefan.Data.Dao.ConnectSetting> option = dao.Load();
			
			// Here a missing setting is shown as Release, while ChangeConnectType starts from
			// Stage.
			Selririx.Moefan.Data.Dao.ConnectType nowType = Selririx.Moefan.Data.Dao.ConnectType.Release;
			
			if( option.IsDefined() ) {
				nowType = (Selririx.Moefan.Data.Dao.ConnectType)Enum.Parse( typeof(Selririx.Moefan.Data.Dao.ConnectType), option.Get().connectType, true);
			}

			switch( nowType ) {
				case Selririx.Moefan.Data.Dao.ConnectType.Stage:
				connectTypeText.text = "ステージに接続してます";
				break;
				case Selririx.Moefan.Data.Dao.ConnectType._Debug:
				connectTypeText.text = "デバッグに接続してます";
				break;
				case Selririx.Moefan.Data.Dao.ConnectType.Debug2:
				connectTypeText.text = "デバッグ2に接続してます";
				break;
				case Selririx.Moefan.Data.Dao.ConnectType.Test:
				connectTypeText.text = "テストに接続してます";
				break;
				case Selririx.Moefan.Data.Dao.ConnectType.Release:
				connectTypeText.text = "本番に接続してます";
				break;
			} 
			
		}

		public void ReturnTitle(){
			SceneManager.Instance.Load( SceneNames.Title );
		}
		
		public void ReturnHome(){
			SceneManager.Instance.Load( SceneNames.Home );
		}
		

		public void GotoDebugger()
		{
			Application.LoadLevel("DebuggersTop");
		}

		public void AllReset(){

			// 画像 ゲームデータ

			if( Directory.Exists( Application.persistentDataPath+"/DAT" ) ) {
				// Removes the DAT and TEMP folders under persistentDataPath with all their
				// contents before the file storage manager initializes its directories.
				Directory.Delete( Application.persistentDataPath+"/DAT", true );
			}

			if( Directory.Exists( Application.persistentDataPath+"/TEMP" ) ) {
				Directory.Delete( Application.persistentDataPath+"/TEMP", true );
			}

			FileStorageManager.Instance.InitializeDirectory();
		}
		

		/// <summary>
		/// リソースバージョンを１つ減らす
		/// </summary>
		public void ResourceVersionDown(){

			//リソースバージョン管理以外はとりあえず消す
			Selririx.Moefan.Models.Entities.Account account = accountDao.Load().GetOrElse( new Selririx.Moefan.Models.Entities.Account() );
			long version = account.resourceVersion;

			// A version of 0 stays 0; otherwise it drops by one, for example 12 becomes 11, and
			// the account is saved either way.
			if( version != 0 ){
				account.resourceVersion = version - 1;
			}
			accountDao.Save( account );

			//ストーリー既読管理を消す
			storyReadDao.Delete();

			//ダウンロードプランを消す
			resourceDownloadPlanDao.Delete();

			// Redisplays the panel so the saved-data text shows the new version.
			ShowDebugMode();
		}


		//衝突判定のアルファをゲーム操作中も確認できるようにする　
		private bool showCollision = false;
		public void ShowCollisionView(){
			
			bool wk_showCollision = showCollision;
			//すべてのTagがCollisionPanelのオブジェクトを表示させる
			foreach(GameObject obj in GameObject.FindGameObjectsWithTag("CollisionPanel")){
				
				Color color = obj.GetComponent<Image>().color;
				// When the flag is off this sets alpha 0.5 on every active object tagged
				// CollisionPanel, and when it is on it sets 0; each tagged object needs an Image.
				if( showCollision ) color.a = 0;
				else color.a = 0.5f;
				obj.GetComponent<Image>().color = color; 

			}
			
			// Equivalent to negating the flag.
			showCollision = wk_showCollision ^ true;

		}



		public void SetFPS1(){
			SetFPS (1);
		}

		public void SetFPS5(){
			SetFPS (5);
		}

		public void SetFPS15(){
			SetFPS (15);
		}
		public void SetFPS30(){
			SetFPS (30);
		}
		public void SetFPS60(){
			SetFPS (60);
		}
		private void SetFPS( int fps ){
			Application.targetFrameRate = fps;
		}

		/// <summary>
		/// 各端末でのタップした座標を1080：1920の位置に整える
		/// 例：タップポジションがz(512:300)であった場合
		///   33.86:36.86 へ変更される
		/// </summary>
		/// <returns>The screen size.</returns>
		/// <param name="beforeVec">Before vec.</param>
		private Vector2 FormatScreenSize( Vector2 beforeVec ){
			
			Vector2 vec;
			float mag = 1;
			//倍率を取得
			//どっちが基準かを調べる
			//幅の基準の場合
			if( Screen.width > Screen.height * WINDOW_SIZE_WIDTH/ WINDOW_SIZE_HEIGHT){
				//高さを１０８０に合わせた倍率
				mag = WINDOW_SIZE_HEIGHT / Screen.height;
				// Wider than 16:9: the height is scaled to 1080 and the side margins removed. For
				// a 2436x1125 screen, mag is 0.96 and the margin 218, so a tap at (1218, 562.5)
				// maps to (960, -540); y runs from -1080 at the bottom to 0 at the top.
				vec.x = (beforeVec.x - (Screen.width - Screen.height * WINDOW_SIZE_WIDTH/ WINDOW_SIZE_HEIGHT)/2 ) * mag;
				vec.y = (beforeVec.y) * mag - WINDOW_SIZE_HEIGHT;
			}else{
				//幅を１９２０に合わせた倍率
				mag = WINDOW_SIZE_WIDTH / Screen.width;
				// Otherwise the width is scaled to 1920 and the top and bottom margins removed: on
				// a 1280x960 screen mag is 1.5 and the margin 120, so (640, 480) also maps to
				// (960, -540).
				vec.x = (beforeVec.x) * mag;
				vec.y = (beforeVec.y - (Screen.height - Screen.width * WINDOW_SIZE_HEIGHT / WINDOW_SIZE_WIDTH)/2) * mag - WINDOW_SIZE_HEIGHT;
			}
			return vec;
		}

		private bool CheckJudgePos( Vector2 pos, Rect rect ){
			// Edges are excluded, so a point exactly on a rectangle's border does not count;
			// rectangles must use the same negative y range.
			if( (rect.x < pos.x) && (pos.x < rect.x + rect.width)
			   && (rect.y < pos.y)&& (pos.y < rect.y + rect.height) ){
				return true;
			}
			return false;
		}
	}


}
