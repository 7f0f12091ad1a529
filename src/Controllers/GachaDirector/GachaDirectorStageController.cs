/*
 * Runs the summon animation scene. It reads the stored draw result, falling back to the tutorial
 * result, and passes it to the direction controller with the configuration and a new
 * LotteryService. It then fades in, plays the animation and loads the result scene.
 */
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Enums;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using UnityEngine;

namespace Selririx.Moefan.Controllers.GachaDirector {
    public class GachaDirectorStageController : SelririxMonoBehaviour
    {
        public GachaDirectionController directionController;

        private void Start(){
			Option<GachaDrawResult> result = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<GachaDrawResult>(MemoryStorageManager.StorageKey.GachaDrawResult);

			// With neither result stored, the gacha scene is loaded and the rest of Start is
			// skipped.
			if(result.IsDefined() == false){
				Option<GachaDrawResult> _result = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<GachaDrawResult>(MemoryStorageManager.StorageKey.TutorialGachaDrawResult);

				if(_result.IsDefined() == false){
					ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Gacha);

					return;	
				}
				result = _result;
			}

			ConfigurationDao configurationDao = new ConfigurationDao();
			Configuration configuration = configurationDao.LoadOrException(null);

            LotteryService service = new LotteryService();
            
            this.directionController.Initialize(service, configuration, result.GetOrException(null));

            // Render starts only after the 0.5 s fade-in completes, and its finish callback loads
            // the result scene.
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(0.5f, () => { StartAnimation(); });
        }

        private void StartAnimation()
        {
            this.directionController.Render(() => { Finish(); });
        }

        private void Finish(){

            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.GachaResult);
        }
    }
}
