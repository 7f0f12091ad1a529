/*
 * Starts the serial-code scene. It sets the menu layout, loads the configuration (which must
 * exist), and initializes the UI. It then either returns to Title when the feature is off or
 * requests the campaign list and passes its entries to the UI controller.
 */
using UnityEngine;

using Selririx.Framework;
using Selririx.Moefan.Controllers.SerialCode;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.SerialCode
{
	public class SerialCodeStageController : Selririx.Framework.SelririxMonoBehaviour
	{
		public SerialCodeUIController uiController;
		Configuration configuration;
		
		void Start ()
		{
			Initialize ();
			// Initialize runs first, even when the feature is off, because the flag comes from the
			// configuration it loads.
			if (!configuration.serialCodeActive) {
				// シリアルコード機能が無効なら、タイトルに帰る
				ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
				return;
			}
			LoadSerialCodeCampaigns ();
		}

		void Initialize ()
		{
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout (GlobalMenuManager.Layout.SerialCode);
			var configurationDao = new ConfigurationDao ();
			configuration = configurationDao.LoadOrException (null);
			uiController.Initialize (configuration);
		}
		
		void LoadSerialCodeCampaigns ()
		{
			var apiReq = new SerialCodeCampaignListApiRequest ();
			// Only a success callback is given; the two remaining handler arguments are null.
			apiReq.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataList<SerialCodeCampaign>>(res => {
				var apiResponse = res.GetApiResponse();
				var apiDataList = apiResponse.Data;
				var campaigns = apiDataList.entry;
				// コントロール表示
				uiController.RenderSerialCodeCampaigns(campaigns);
			}, null, null);
			apiReq.Send();
		}
	}
}
