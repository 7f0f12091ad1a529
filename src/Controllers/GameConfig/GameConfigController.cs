// Rewritten from its callers: the option overlay (volume, frame rate, help, inquiry, credit, protect setting).
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Credit;
using Selririx.Moefan.Controllers.ProtectSetting;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.GameConfig {
	/// <summary>
	/// オプションウィンドウ: 音量とフレームレートを設定し、ヘルプ・お問い合わせ・クレジット・保護設定を開く。
	/// </summary>
	public class GameConfigController : OverlayWindowContentController {
		public Slider bgmSlider;
		public Slider seSlider;
		public Slider voiceSlider;

		/// <summary>
		/// フレームレート 省電力(15) / 標準(30) / 高(60)（ToggleGroup で一つだけ選ぶ）
		/// </summary>
		public Toggle frameRateLowToggle;
		public Toggle frameRateNormalToggle;
		public Toggle frameRateHighToggle;

		public GameObject helpWindowPrefab;
		public GameObject inquiryWindowPrefab;
		public GameObject creditWindowPrefab;
		public GameObject protectSettingWindowPrefab;

		public BasicTweenPlayer basicTweenPlayer;

		private void Start() {
			var config = ApplicationSelririxMonoBehaviour<GameConfigManager>.Instance.CurrentGameConfig;
			// The saved values are set before the listeners are attached, so loading them does not
			// call AudioManager.
			bgmSlider.value = config.VolumeBGM;
			seSlider.value = config.VolumeSE;
			voiceSlider.value = config.VolumeVoice;
			// Exactly one toggle is turned on for patterns 1 to 3; any other stored pattern leaves
			// all three off.
			frameRateLowToggle.isOn = config.FrameRatePattern == 1;
			frameRateNormalToggle.isOn = config.FrameRatePattern == 2;
			frameRateHighToggle.isOn = config.FrameRatePattern == 3;
			// The sliders are heard at once; the values are saved when the window closes.
			bgmSlider.onValueChanged.AddListener(AudioManager.SetVolumeBGM);
			seSlider.onValueChanged.AddListener(AudioManager.SetVolumeSE);
			voiceSlider.onValueChanged.AddListener(AudioManager.SetVolumeVoice);
			// The back key also saves and closes, so both exits keep the slider and toggle values.
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(SaveAndClose);
			// FadeIn is played with no completion callback.
			basicTweenPlayer.Play("FadeIn", null);
		}

		public void OnClose() {
			SaveAndClose();
			// The button path has to remove the back key action itself, after saving.
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
		}

		// The back key's action: the manager has already popped it.
		private void SaveAndClose() {
			var manager = ApplicationSelririxMonoBehaviour<GameConfigManager>.Instance;
			// The saved values are read from the sliders as they are at the moment of closing.
			manager.SaveVolume(bgmSlider.value, seSlider.value, voiceSlider.value);
			// Low gives 1 and high gives 3; normal, or no toggle at all, gives 2.
			manager.SaveFrameRatePattern(frameRateLowToggle.isOn ? 1 : (frameRateHighToggle.isOn ? 3 : 2));
			// The frame rate is applied only after both values are saved, and the window closes
			// last.
			SceneSelririxMonoBehaviour<ApplicationConfigManager>.Instance.ApplyFrameRate();
			Close();
		}

		public void OnHelpButton() {
			// Each button opens its window as a separate overlay above this one, from its prefab.
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<HelpWindowController>(helpWindowPrefab);
		}

		public void OnInquiryButton() {
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<InquiryWindowController>(inquiryWindowPrefab);
		}

		public void OnCreditButton() {
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<CreditWindowController>(creditWindowPrefab);
		}

		public void OnProtectSettingButton() {
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<ProtectSettingWindowController>(protectSettingWindowPrefab);
		}
	}
}
