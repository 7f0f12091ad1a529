/*
 * Instantiates the EffectAdditive3DCamera prefab in Awake, parents it under this scene object and
 * initializes its foreground controller with Camera.main. A main camera must therefore exist when
 * Awake runs, and the other methods depend on Awake having run. On and Off toggle the instance's
 * active state, and GetForegroundCamera returns the controller's camera.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Managers {

	public class EffectAdditive3DCameraManager : SceneSelririxMonoBehaviour<EffectAdditive3DCameraManager> {

		GameObject instance;
		EffectAdditiveCameraForegroundController effectAdditiveCameraForegroundController;

		private void Awake() {
			var prefab = Resources.Load<GameObject>("Prefabs/Effects/EffectAdditive3DCamera");
			this.instance = (GameObject)Instantiate(prefab);
			instance.name = "(singleton/scene) EffectAdditive3DCamera";
			this.transform.AppendChild (instance.transform);

			effectAdditiveCameraForegroundController = this.instance.GetComponent<EffectAdditiveCameraForegroundController>();
			effectAdditiveCameraForegroundController.Initialize(Camera.main);
		}

		public void On(){
			instance.SetActive(true);
		}

		public void Off(){
			instance.SetActive(false);
		}

		public Camera GetForegroundCamera(){
			return this.effectAdditiveCameraForegroundController.camera;
		}
	}
}
