/*
 * @desc 背景処理のセット
 * 
 * 
 * 
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Background{
	/// <summary>
	/// 背景のセットを行います
	/// </summary>
	public class SetBackgroundController : SelririxMonoBehaviour{
		
		/// <summary>
		/// 背景 ID
		/// </summary>
		public long backgroundId;

		/// <summary>
		/// 背景の種類
		/// normal:通常
		/// boss:ボスバトル
		/// </summary>
		public string backgroundType = "normal";

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start () {
			// The background is picked by both id and type, so a type string other than the
			// default "normal" selects a different variant.
			GameObject resource = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.ReadAreaBackground(backgroundId, backgroundType);
			// The false argument is passed through to AppendChild along with the loaded
			// background.
			gameObject.AppendChild(resource, false);
		}

	}
}
