/*
 * Owns the game's shared menu overlay. Awake instantiates the GlobalMenu prefab once and caches
 * its menu, fade and load-indicator controllers, and most public methods forward to those
 * controllers. Popups are created through the PopupWindowController found in that instance. Each
 * popup kind pairs opening with a matching AndroidBackKeyManager change, so the back key is
 * blocked or handled only while the popup is up. A pool of ten ripple particle systems is replayed
 * in turn at each touch-down. On resume from pause, a refresh of presents is scheduled, delayed a
 * few frames on the home scene.
 */
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.GameConfig;
using Selririx.Moefan.Models;
using Selririx.Moefan.Views.UI.PopupWindow;
using UnityEngine;

namespace Selririx.Moefan.Managers {
	public class GlobalMenuManager : ApplicationSelririxMonoBehaviour<GlobalMenuManager> {
		public enum Layout {
			None,
			Home,
			Quest,
			Date,
			MonsterList,
			Shop,
			Gacha,
			Friend,
			SerialCode,
			Notice,
			ScenarioAlbum,
			Restaurant,
			Mission
		}

		private bool initialized;
		private GameObject menuInstance;
		private GlobalMenuController globalMenuController;
		private GlobalFadeController globalFadeController;
		private LoadIndicatorController loadIndicatorController;

		public bool IsShowingLoadIndicator {
			get {
				return loadIndicatorController.IsShowing;
			}
		}

		private int ripplePoolIndex;
		/// <summary>
		/// Fixed pool of ten; taps cycle through it, so an eleventh quick tap restarts the first
		/// effect.
		/// </summary>
		private ParticleSystem[] ripplePool = new ParticleSystem[10];

		void Awake () {
			Initialize ();
		}

		void OnGUI()
		{
			// タッチダウンだけ離したらすぐ消えるエフェクト
			if( Event.current.type == EventType.MouseDown ) {
				var pos = Camera.main.ScreenToWorldPoint( Input.mousePosition );
				var particle = ripplePool[ ripplePoolIndex ];
				// The particle keeps its own z, so only its on-screen position changes;
				// Camera.main must exist or this throws.
				particle.transform.position = new Vector3( pos.x, pos.y, particle.transform.position.z );
				// Stopping first makes a still-playing pooled effect restart from the beginning at
				// the new spot.
				if( particle.isPlaying ) {
					particle.Stop();
				}
				particle.Play();
				ripplePoolIndex++;
				// Wraps the index; after slot 9 is used, the index returns to 0.
				if( ripplePoolIndex >= ripplePool.Length ) {
					ripplePoolIndex = 0;
				}
			}
		}

		void OnApplicationPause( bool status )
		{
			Debug.Log( "---- GlobalMenuManager on application pause " + status + " f: " + Time.frameCount );	
			// A status of false means the app is resuming; pausing itself only logs.
			if( !status ) {
				if( ApplicationSelririxMonoBehaviour<SceneManager>.Instance.CurrentSceneIs(SceneNames.Home) ) {
					// On the home scene the forced update starts through the coroutine three
					// frames later. Elsewhere it is only reserved on the menu controller.
					StartCoroutine( DelayStartAnsyncForceUpdatePresent( 3 ) );
				} else {
					globalMenuController.ReserveUpdatePresent();
				}
			}
		}

		private IEnumerator DelayStartAnsyncForceUpdatePresent( int delayFrameCount ) 
		{
			// Each yield of null waits one frame, so a count of 3 runs the update on the third
			// frame after the coroutine starts, and a count of 0 runs it at once.
			for( int i = 0; i < delayFrameCount; i++ ) {
				yield return null;
			}
			Debug.Log ("---- GlobalMenuManager start force update present " + Time.frameCount);
			AnsyncForceUpdatePresent ();
		}

		public void SetLayout( Layout layout ) 
		{
			// The null check tolerates calls made before Initialize has found the controller. The
			// other forwarders dereference the controllers directly and need Awake to have run.
			if( globalMenuController != null ) {
				globalMenuController.SetLayout( layout );
			}
		}

		public void ShowLayout( Layout layout ) 
		{
			if( globalMenuController != null ) {
				// The layout is applied before OnMenuDown, so that call sees the new layout.
				globalMenuController.SetLayout( layout );
				globalMenuController.OnMenuDown();
			}
		}

		private void Initialize() 
		{
			// Keeps a second call from building a second menu and a second ripple pool.
			if( initialized ) {
				return;
			}
			var prefab = Resources.Load<GameObject>("Prefabs/UI/GlobalMenu");
			menuInstance = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			Selririx.Moefan.Utils.Extensions.TransformExtensions.AppendChild (transform, menuInstance.transform, false);
			menuInstance.name = "GlobalMenu";
			
			DontDestroyOnLoad(menuInstance);
			
			// Fetched once here and used by nearly every public method; a controller missing from
			// the prefab stays null.
			globalMenuController = menuInstance.GetComponentInChildren<GlobalMenuController>();
			globalFadeController = menuInstance.GetComponentInChildren<GlobalFadeController>();
			loadIndicatorController = menuInstance.GetComponentInChildren<LoadIndicatorController>();
			// Starts with no layout until a scene sets one.
			SetLayout(Layout.None);

			// 波紋エフェクトのプール
			var basePrefab = Resources.Load< GameObject >( "Prefabs/UI/Ripple" );
			// Each slot is assigned here, which OnGUI relies on when it indexes the pool.
			for( var i = 0; i < ripplePool.Length; i++ ) {
				var gameObject = GameObject.Instantiate( basePrefab );
				Selririx.Moefan.Utils.Extensions.TransformExtensions.AppendChild( transform, gameObject.transform, false );
				ripplePool[ i ] = gameObject.GetComponent< ParticleSystem >();
			}

			// Set last, so the guard trips only after a full setup.
			initialized = true;
		}

		public void InitializeBanner ()
		{	
			globalMenuController.InitializeBanner();
		}

		public void DestroyBanner ()
		{
			globalMenuController.DestroyBanner();
		}

		public void AnsyncUpdatePresent ()
		{
			globalMenuController.AnsyncUpdatePresent ();
		}

		public void AnsyncForceUpdatePresent ()
		{
			globalMenuController.AnsyncForceUpdatePresent ();
		}

		public void AnsyncUpdateNoticeMark ()
		{
			globalMenuController.AnsyncUpdateNoticeMark ();
		}

		public void AnsyncUpdateMission ()
		{
			globalMenuController.AnsyncUpdateMission ();
		}

		public void UpdateRestaurant ()
		{
			globalMenuController.UpdateRestaurant ();
		}

		public void SetPresentCount( int count )
		{
			globalMenuController.SetPresentCount( count );
		}

		public void SetFriendReceivedPetitionCount( long count )
		{
			globalMenuController.SetFriendReceivedPetitionCount( count );
		}

		public void SetKitchenCookingCompleted (bool completed)
		{
			globalMenuController.SetKitchenCookingCompleted (completed);
		}

		public void ClosePopupWindows()
		{
			// The controller is looked up on each call rather than cached.
			var popupWindowContainer = menuInstance.GetComponentInChildren< PopupWindowController >();
			popupWindowContainer.Delete();
		}

		public bool ExistsPopupWindows()
		{
			var popupWindowContainer = menuInstance.GetComponentInChildren< PopupWindowController >();
			return popupWindowContainer.Exists();
		}

		// 利用規約
		public void OpenAgreementWindow( System.Action onClose ) 
		{
			OpenHelpCategoryWindow( "利用規約", onClose );
		}

		// 資金決済法に基づく表示
		public void OpenFundSettlementWindow( System.Action onClose )
		{
			OpenHelpCategoryWindow( "資金決済法に基づく表示", onClose );
		}

		// Helpのカテゴリを指定して開く
		private void OpenHelpCategoryWindow( string helpCategoryLabel, System.Action onClose )
		{
			// The label is placed in MemoryStorageManager before the help window is created.
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save( MemoryStorageManager.StorageKey.HelpCategory, helpCategoryLabel );
			var prefab = Resources.Load<GameObject>("Prefabs/UI/OverlayWindow/HelpWindow");
			var helpWindow = OpenOverlay<HelpWindowController>( prefab );
			// The caller's onClose runs when the help window fires its close listener.
			helpWindow.onCloseListener = () => {
				onClose();
			};
		}

		public PopupWindowView OpenPopupWindow()
		{
			// Any showing load indicator is hidden before the popup is created.
			HideLoadIndicator ();
			AudioManager.PlayForSE( SEKey.CommonMessagePopUp );
			var popupWindowContainer = menuInstance.GetComponentInChildren< PopupWindowController >();
			var popup = popupWindowContainer.Create();
			return popup;
		}

		public void OpenDialogPopupWindow( string title, string message, System.Action okAction = null )
		{
			OpenDialogPopupWindow( PopupWindowStyle.Normal, title, message, okAction );
		}

		public void OpenDialogPopupWindow( PopupWindowStyle style, string title, string message, System.Action okAction = null )
		{
			var popup = OpenPopupWindow ();
			popup.Initialize( title, message, style );
			// OK lifts the back-key block made just before Show, then dismisses; okAction is
			// optional.
			popup.AddAction( new PopupWindowAction(PopupWindowActionType.OK, (view, content) => {
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
				view.Dismiss();
				if( okAction != null ) {
					okAction();
				}
			} ));
			// The back key stays blocked until OK is pressed, since this popup registers no
			// back-key handler.
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();
			popup.Show( true );
			AudioManager.PlayForSE( SEKey.CommonMessagePopUp );
		}

		public void OpenAlertPopupWindow( string title, string message, System.Action okAction = null )
		{
			var popup = OpenPopupWindow ();
			// Same flow as the dialog popup, but with the Alert style and the error sound after
			// Show.
			popup.Initialize( title, message, PopupWindowStyle.Alert );
			popup.AddAction( new PopupWindowAction(PopupWindowActionType.OK, (view, content) => {
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
				view.Dismiss();
				if( okAction != null ) {
					okAction();
				}
			} ));
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();
			popup.Show( true );
			AudioManager.PlayForSE( SEKey.CommonErrorPopUp );
		}

		public PopupWindowView OpenConfirmPopupWindow( string title, string message, System.Action okAction, System.Action cancelAction = null, bool canUseAndroidBackKey = false )
		{
			return OpenConfirmPopupWindow (PopupWindowStyle.Normal, title, message, okAction, cancelAction, canUseAndroidBackKey);
		}

		public PopupWindowView OpenConfirmPopupWindow( PopupWindowStyle style, string title, string message, System.Action okAction, System.Action cancelAction = null, bool canUseAndroidBackKey = false )
		{
			var popup = OpenPopupWindow ();
			popup.Initialize( title, message, style );
			// Both buttons undo the back-key setup made below. They remove the first pushed
			// back-key action when canUseAndroidBackKey is true, and otherwise lift the block.
			// okAction is called with no null check, so it is required.
			popup.AddAction( new PopupWindowAction(PopupWindowActionType.Yes, (view, content) => {
				if( canUseAndroidBackKey ) {
					ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
				} else {
					ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
				}
				view.Dismiss();
				okAction();
			} ));
			popup.AddAction( new PopupWindowAction(PopupWindowActionType.No, (view, content) => {
				if( canUseAndroidBackKey ) {
					ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
				} else {
					ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
				}
				view.Dismiss();
				if( cancelAction != null ) {
					cancelAction();
				}
			} ));
			// When the back key is allowed, pressing it dismisses the popup and runs cancelAction,
			// like No. Otherwise the key is blocked until a button is pressed.
			if( canUseAndroidBackKey ) {
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => {
					popup.Dismiss();
					if( cancelAction != null ) {
						cancelAction();
					}
				});
			} else {
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();
			}
			popup.Show( true );
			AudioManager.PlayForSE( SEKey.CommonMessagePopUp );
			// Returned so the caller can keep a handle to the open popup.
			return popup;
		}

		public T OpenOverlay<T>( GameObject prefab ) where T : OverlayWindowContentController
		{
			// The popup sound plays before the controller opens the overlay.
			AudioManager.PlayForSE (SEKey.CommonMessagePopUp);
			return globalMenuController.OpenOverlay<T> (prefab);
		}

		public void AllCloseOverlay()
		{
			globalMenuController.AllCloseOverlay ();
		}

		public void OpenPaymentWindow( System.Action onSuccess, System.Action onFailed, System.Action onClose = null )
		{
			ApplicationSelririxMonoBehaviour<PaymentManager>.Instance.ShowList( onSuccess, onFailed, onClose );
		}

		public void ShowLoadIndicator ()
		{
			loadIndicatorController.Show ();
		}

		public void ShowLoadIndicator( Color color )
		{
			loadIndicatorController.Show (color);
		}

		public void HideLoadIndicator()
		{
			loadIndicatorController.Hide ();
		}

		/// <returns>フェード中かどうか。</returns>
		public bool IsFadeOut() 
		{
			return globalFadeController.IsFadeOut;
		}

		public void FadeIn( float time, System.Action callback = null ) 
		{
			globalFadeController.FadeIn (time, callback);
		}

		public void FadeIn( float time, Color color, System.Action callback ) 
		{
			globalFadeController.FadeIn (time, color, callback);
		}

		public void FadeOut( float time, System.Action callback = null ) 
		{
			// The fade-out colour defaults to white when none is given.
			FadeOut( time, Color.white, callback );
		}

		public void FadeOut( float time, Color color ) 
		{
			FadeOut( time, color, null );
		}

		public void FadeOut( float time, Color color, System.Action callback ) 
		{
			globalFadeController.FadeOut (time, color, callback);
		}

		public void FadeReset() 
		{
			globalFadeController.FadeReset ();
		}

		public GlobalMenuTutorialContainer GetGlobalMenuTutorialContainer ()
		{
			return globalMenuController.GetGlobalMenuTutorialContainer ();
		}

		// お知らせを開く
		public void OpenNotice( string url, System.Action onClose = null )
		{
			globalMenuController.OnNoticeButtonDown (url, onClose);
		}

		public void ClearLayout ()
		{
			// Clears the footer toggle state as well as the layout.
			globalMenuController.ClearLayout ();
			globalMenuController.ClearFooterToggle ();
		}

		public Canvas GetGlobalOverlayCanvas ()
		{
			return globalMenuController.globalOverlayCanvas;
		}

		public BackgroundResourceDownloadProgressController GetBackgroundResourceDownloadProgressController ()
		{
			return globalMenuController.GetBackgroundResourceDownloadProgressController ();
		}
	}
}
