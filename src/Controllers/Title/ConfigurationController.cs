/*
 * Runs a settings overlay window that fades in on Start and offers account confirmation, account
 * take-over, resource repair, frame-rate reset and an inquiry window. Each popup opens through the
 * GlobalMenuManager singleton, and right after showing it the code pushes an Android back-key
 * action that dismisses it. The button handlers that close a popup first delete one back-key
 * action to keep that stack matched. The take-over flow checks the typed ID and password. Empty
 * fields or an invalid grant are reported through an alert that reopens the form with the typed
 * values; success closes the window and invokes TakeOverCallback.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Gacha;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Views.UI.PopupWindow;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Title
{
	public class ConfigurationController : OverlayWindowContentController
	{
		/// <summary>
		/// Only settable from outside. It may stay null, because it is checked before it is invoked
		/// after a successful take-over.
		/// </summary>
		public Action TakeOverCallback { private get; set; }

		public GameObject popupWindowAccountTakeOverPrefab;

		public GameObject popupWindowAccountConfirmPrefab;

		public GameObject inquiryOverlayWindowPrefab;

		private BasicTweenPlayer tweenPlayer;

		private BannerDownloadService bannerDownloadService;

		/// <summary>
		/// Created in Initialize and used only by the take-over OK action.
		/// </summary>
		private AccountService accountSerivce;

		private void Start()
		{
			// Initialize must run before Show, because Show plays a tween on the player that
			// Initialize fetches.
			this.Initialize();
			this.Show();
		}

		private void Initialize()
		{
			this.tweenPlayer = base.GetComponent<BasicTweenPlayer>();
			this.bannerDownloadService = new BannerDownloadService(new BannerDao());
			this.accountSerivce = new AccountService(new AccountDao(), new TutorialReportStatusDao(), new BackupAccountDao(), new UserMissionConfigDao());
			// Lets the Android back key close this window. OnCloseButton deletes one action after
			// closing to balance this push.
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(delegate()
			{
				this.Close();
			});
		}

		public void OnCloseButton()
		{
			this.Close();
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
		}

		private void Show()
		{
			this.tweenPlayer.Play("FadeIn", null);
		}

		public void OnAccountConfirmButton()
		{
			PopupWindowView popupWindowView = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
			// The content factory builds the confirmation view from its prefab. The single OK
			// action only deletes a back-key action and dismisses the popup.
			popupWindowView.Initialize("引き継ぎ情報確認", delegate
			{
				AccountConfirmWindowController component = UnityEngine.Object.Instantiate<GameObject>(this.popupWindowAccountConfirmPrefab).GetComponent<AccountConfirmWindowController>();
				return component.gameObject;
			});
			popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.OK, delegate(PopupWindowView controller, GameObject contentChild)
			{
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
				controller.Dismiss();
			}));
			popupWindowView.Show(true);
			// Pushed after Show, so pressing back dismisses this popup rather than closing the
			// whole window.
			this.SetBackKeyForPopUp(popupWindowView);
		}

		public void OnTakeOverButton()
		{
			// Overload for the UI button. Passing null leaves both fields blank, because the
			// IsNullOrEmpty checks skip SetId and SetPassword.
			this.OnTakeOverButton(null, null);
		}

		public void OnTakeOverButton(string id, string password)
		{
			PopupWindowView popupWindowView = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
			popupWindowView.Initialize("データ引き継ぎ", delegate
			{
				PopupWindowAccountTakeOverView component = UnityEngine.Object.Instantiate<GameObject>(this.popupWindowAccountTakeOverPrefab).GetComponent<PopupWindowAccountTakeOverView>();
				// Prefilling is used when the form is reopened from an error alert, so the user
				// keeps what they typed.
				if (!id.IsNullOrEmpty())
				{
					component.SetId(id);
				}
				if (!password.IsNullOrEmpty())
				{
					component.SetPassword(password);
				}
				return component.gameObject;
			});
			popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.OK, delegate(PopupWindowView controller, GameObject contentChild)
			{
				PopupWindowAccountTakeOverView popupWindowAccountTakeOverController = contentChild.GetComponent<PopupWindowAccountTakeOverView>();
				string inputtedId = popupWindowAccountTakeOverController.id.text;
				string inputtedPassword = popupWindowAccountTakeOverController.password.text;
				bool flag = inputtedId.IsNullOrEmpty();
				bool flag2 = inputtedPassword.IsNullOrEmpty();
				// Only the username is logged; the password is not written to the log.
				Debug.Log("OnTakeOverButton Input Username: " + inputtedId);
				// Clears earlier errors so the alert text from GetError lists only this attempt's
				// problems.
				popupWindowAccountTakeOverController.ResetError();
				// Example: ID "" and password "abc" add only EmptyId and dismiss the popup. The
				// alert then shows that error, and its callback reopens the form with ID "" and
				// password "abc".
				if (flag || flag2)
				{
					if (flag)
					{
						popupWindowAccountTakeOverController.AddError(PopupWindowAccountTakeOverView.ErrorType.EmptyId);
					}
					if (flag2)
					{
						popupWindowAccountTakeOverController.AddError(PopupWindowAccountTakeOverView.ErrorType.EmptyPassword);
					}
					ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
					controller.Dismiss();
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow("データ引き継ぎエラー", popupWindowAccountTakeOverController.GetError(), delegate()
					{
						this.OnTakeOverButton(inputtedId, inputtedPassword);
					});
				}
				else
				{
					// The success callback dismisses the popup, closes this window and then calls
					// TakeOverCallback if one is set.
					this.accountSerivce.TakeOver(inputtedId, inputtedPassword, delegate()
					{
						ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
						controller.Dismiss();
						this.Close();
						if (this.TakeOverCallback != null)
						{
							this.TakeOverCallback();
						}
					}, delegate(global::Selririx.Moefan.Services.AccountService.AccountError fail)
					{
						// Only InvalidGrant adds GrantError, dismisses the popup and shows an
						// alert that reopens the form with the same input. Other AccountError
						// values run none of this code.
						if (fail == global::Selririx.Moefan.Services.AccountService.AccountError.InvalidGrant)
						{
							popupWindowAccountTakeOverController.AddError(PopupWindowAccountTakeOverView.ErrorType.GrantError);
							ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
							controller.Dismiss();
							ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow("データ引き継ぎエラー", popupWindowAccountTakeOverController.GetError(), delegate()
							{
								this.OnTakeOverButton(inputtedId, inputtedPassword);
							});
						}
					});
				}
			}));
			popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.Cancel, delegate(PopupWindowView controller, GameObject contentChild)
			{
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
				controller.Dismiss();
			}));
			popupWindowView.Show(true);
			this.SetBackKeyForPopUp(popupWindowView);
		}

		public void OnRepairButton()
		{
			PopupWindowView popupWindowView = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
			// Title and message come from the first and second entries of
			// TextManager.ResourceDownloadRepair.
			popupWindowView.Initialize(TextManager.ResourceDownloadRepair[0], TextManager.ResourceDownloadRepair[1], PopupWindowStyle.Normal);
			popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.Yes, delegate(PopupWindowView controller, GameObject contentChild)
			{
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
				// Chains resource repair, then banner repair, then reloads the Title scene. Each
				// step starts inside the previous one's completion callback.
				SceneSelririxMonoBehaviour<ResourceDownloadManager>.Instance.Repair(delegate
				{
					this.bannerDownloadService.Repair(delegate
					{
						ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
					});
				});
				// Runs right after Repair is called, outside its callbacks, so the popup and
				// window close without waiting for the repair chain.
				controller.Dismiss();
				this.Close();
			}));
			popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.No, delegate(PopupWindowView controller, GameObject contentChild)
			{
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
				controller.Dismiss();
			}));
			popupWindowView.Show(true);
			this.SetBackKeyForPopUp(popupWindowView);
		}

		public void OnRepairFrameRateButton()
		{
			PopupWindowView popupWindowView = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
			popupWindowView.Initialize("フレームレートリセット", "フレームレート設定を「標準」にしますか？", PopupWindowStyle.Normal);
			popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.Yes, delegate(PopupWindowView controller, GameObject contentChild)
			{
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
				// Saves frame-rate pattern 2 first, then asks ApplicationConfigManager to apply
				// the frame rate.
				ApplicationSelririxMonoBehaviour<GameConfigManager>.Instance.SaveFrameRatePattern(2);
				SceneSelririxMonoBehaviour<ApplicationConfigManager>.Instance.ApplyFrameRate();
				controller.Dismiss();
				this.Close();
			}));
			popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.No, delegate(PopupWindowView controller, GameObject contentChild)
			{
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
				controller.Dismiss();
			}));
			popupWindowView.Show(true);
			this.SetBackKeyForPopUp(popupWindowView);
		}

		public void OnInquiryButton()
		{
			// Opens the inquiry overlay from its prefab. No back-key action is pushed here, unlike
			// the popups.
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<InquiryWindowController>(this.inquiryOverlayWindowPrefab);
		}

		/// <summary>
		/// The pushed delegate captures the given view, so a back-key press dismisses that exact
		/// popup instance.
		/// </summary>
		private void SetBackKeyForPopUp(PopupWindowView popupWindowView)
		{
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(delegate()
			{
				popupWindowView.Dismiss();
			});
		}
	}
}
