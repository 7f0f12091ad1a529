/*
 * Works like EffectAdditive3DCameraManager, but the EffectAdditiveCamera prefab carries both a
 * foreground and a background controller. Awake instantiates it, parents it under this scene
 * object and initializes both controllers with Camera.main, so a main camera must exist at that
 * point. On and Off toggle the whole instance, and each getter returns one controller's camera.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Managers {

	public class EffectAdditiveCameraManager : SceneSelririxMonoBehaviour<EffectAdditiveCameraManager> {

		GameObject instance;
		EffectAdditiveCameraForegroundController effectAdditiveCameraForegroundController;
		EffectAdditiveCameraBackgroundController effectAdditiveCameraBackgroundController;

		private void Awake() {
			var prefab = Resources.Load<GameObject>("Prefabs/Effects/EffectAdditiveCamera");
			this.instance = (GameObject)Instantiate(prefab);
			instance.name = "(singleton/scene) EffectAdditiveCamera";
			this.transform.AppendChild (instance.transform);

			effectAdditiveCameraForegroundController = this.instance.GetComponent<EffectAdditiveCameraForegroundController>();
			effectAdditiveCameraForegroundController.Initialize(Camera.main);

			// Both controllers are taken from the instance root. If the prefab root lacks this
			// component, GetComponent returns null and the Initialize call throws.
			effectAdditiveCameraBackgroundController = this.instance.GetComponent<EffectAdditiveCameraBackgroundController>();
			effectAdditiveCameraBackgroundController.Initialize(Camera.main);
		}

        public void On()
        {
			instance.SetActive(true);
        }

        public void Off()
        {
			instance.SetActive(false);
        }

        public Camera GetForegroundCamera()
        {
			return this.effectAdditiveCameraForegroundController.camera;
        }

        public Camera GetBackgroundCamera()
        {
			return this.effectAdditiveCameraBackgroundController.camera;
        }
    }
}
