/*
 * Edit window for the rarity 4, 5 and 6 protect flags held in the local configuration. Start loads
 * the saved flags into both the _rarity fields and the toggles, blocks the back key and plays the
 * fade-ins. OK sends a request only when some toggle differs from the loaded value. The values in
 * the response are then written into the configuration and saved. Closing always goes through
 * OnClose, which unblocks the back key.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.Tween.Player;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Views.Tween.Updater;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Services;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;

namespace Selririx.Moefan.Controllers.ProtectSetting
{
	public class ProtectSettingWindowController : OverlayWindowContentController
	{
		public ProtectSettingToggleController rare4ToggleController;
		public ProtectSettingToggleController rare5ToggleController;
		public ProtectSettingToggleController rare6ToggleController;
		public BasicTweenPlayer basicTweenPlayer;
		public BasicTweenPlayer windowTweenPlayer;
		private ConfigurationDao configurationDao;
		private Configuration configuration;
		/// <summary>
		/// The flags as loaded at Start. isChanged compares the toggles against them.
		/// </summary>
		private bool _rarity4;
		private bool _rarity5;
		private bool _rarity6;

		public ProtectSettingWindowController ()
		{
		}
			
		private void Awake ()
		{
			configurationDao = new ConfigurationDao ();
		}

		public void Start ()
		{
			Initialize ();
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction ();
			basicTweenPlayer.Play ("FadeIn");
			windowTweenPlayer.Play ("FadeIn");
		}

		private void Initialize ()
		{
			// Throws if no configuration can be loaded, since the window cannot show flags without
			// one.
			configuration = configurationDao.LoadOrException (null);
			_rarity4 = configuration.protectSetting.protectSetting.rarity4;
			_rarity5 = configuration.protectSetting.protectSetting.rarity5;
			_rarity6 = configuration.protectSetting.protectSetting.rarity6;
			rare4ToggleController.toggle.isOn = _rarity4;
			rare5ToggleController.toggle.isOn = _rarity5;
			rare6ToggleController.toggle.isOn = _rarity6;
		}

		public void OnOk ()
		{
			if (isChanged ()) {
				SendProtectSettingRequest ();
			} else {
				OnClose ();
			}
		}

		public void OnClose ()
		{
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction ();
			this.Close ();
		}

		/// <summary>
		/// Returns true as soon as any toggle differs. For example, if rarity 4 loaded as on and
		/// its toggle is now off, the result is true whatever the other two show.
		/// </summary>
		private bool isChanged ()
		{
			if (_rarity4 != rare4ToggleController.toggle.isOn) {
				return true;
			}
			if (_rarity5 != rare5ToggleController.toggle.isOn) {
				return true;
			}
			if (_rarity6 != rare6ToggleController.toggle.isOn) {
				return true;
			}
			return false;
		}

		private void SendProtectSettingRequest ()
		{
			var request = new UserProtectSettingApiRequest (rare4ToggleController.toggle.isOn, rare5ToggleController.toggle.isOn, rare6ToggleController.toggle.isOn);

			// The saved flags come from the server response, not from the toggles.
			request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserProtectSettingInfo>> ((r) => {
				var userProtectSettingInfo = r.GetApiResponse ().Data.entry;

				configuration.protectSetting.protectSetting.rarity4 = userProtectSettingInfo.userProtectSetting.rarity4;
				configuration.protectSetting.protectSetting.rarity5 = userProtectSettingInfo.userProtectSetting.rarity5;
				configuration.protectSetting.protectSetting.rarity6 = userProtectSettingInfo.userProtectSetting.rarity6;

				configurationDao.Save (configuration);

			}, null, () => {
				OnClose ();
			});
			request.Send ();	
		}
	}
}
