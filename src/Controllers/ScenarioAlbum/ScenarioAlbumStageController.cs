/*
 * On Start, switches the global menu to the scenario album layout and starts the home BGM unless
 * it is already playing. Then it initializes and renders the UI controller, in that order.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.ScenarioAlbum
{
	public class ScenarioAlbumStageController : SelririxMonoBehaviour
	{
		public ScenarioAlbumUIController uiController;

		void Start()
		{
			GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.ScenarioAlbum);

			if (AudioManager.IsPlaying(BGMKey.Home) == false)
			{
				AudioManager.PlayForBGMByBGMKey(BGMKey.Home);
			}

			Initialize();
			RenderUI();
		}

		void Initialize()
		{
			uiController.Initialize();
		}

		void RenderUI()
		{
			uiController.Render();
		}
	}
}
