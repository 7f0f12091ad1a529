/*
 * Fills the continue confirmation popup with a warning, treasure counts, treasure food counts and
 * wave progress. Each setter writes its values straight into its Text fields and logs them to the
 * Unity console. The setters are independent and can be called in any order.
 */
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.UI.PopupWindow {
	/// <summary>
	/// Popupウィンドウのコンティニュー確認コンポーネントです
	/// </summary>
	public class PopupWindowContinueConfirmView : SelririxMonoBehaviour {
		public Text warrningDescriptionText;

		public Text normalTreasureCountText;
		public Text rareTreasureCountText;
		public Text superRareTreasureCountText;

		public Text normalTreasureFoodCountText;
		public Text rareTreasureFoodCountText;
		public Text superRareTreasureFoodCountText;

		public Text waveInfoText;

		public void SetWarrningDescription(string text){
			this.warrningDescriptionText.text = text;
			Debug.Log("SetWarrningDescription {0}".Formats(text));
		}

		/// <summary>
		/// The three counts are shown as given, with no checks on range or sign.
		/// </summary>
		public void SetTreasures(int normal, int rare, int superRare){
			this.normalTreasureCountText.text = "{0}".Formats(normal);
			this.rareTreasureCountText.text = "{0}".Formats(rare);
			this.superRareTreasureCountText.text = "{0}".Formats(superRare);
			Debug.Log("SetTreasures {0} / {1} / {2}".Formats(normal, rare, superRare));
		}

		/// <summary>
		/// Takes long where SetTreasures takes int, so food counts larger than int can still be
		/// shown.
		/// </summary>
		public void SetTreasureFoods(long normal, long rare, long superRare){
			this.normalTreasureFoodCountText.text = "{0}".Formats(normal);
			this.rareTreasureFoodCountText.text = "{0}".Formats(rare);
			this.superRareTreasureFoodCountText.text = "{0}".Formats(superRare);
			Debug.Log("SetTreasureFoods {0} / {1} / {2}".Formats(normal, rare, superRare));
		}

		public void SetMaxWaveText(int currentWave, int maxWave){
			// For example, wave 3 of 10 shows as "3/10".
			this.waveInfoText.text = "{0}/{1}".Formats(currentWave, maxWave);
			Debug.Log("SetMaxWaveText {0} / {1}".Formats(currentWave, maxWave));
		}
	}
}
