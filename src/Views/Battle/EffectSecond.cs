/*
 * Keeps the additive effect cameras on for the life of its object, and destroys that object
 * effectSecond seconds after Start, which turns the cameras off again in OnDestroy.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle {

    public class EffectSecond : SelririxMonoBehaviour {

        public float effectSecond;

        void Start() {
            // 加算エフェクト用のカメラをONにする
            SceneSelririxMonoBehaviour<EffectAdditiveCameraManager>.Instance.On();
            SceneSelririxMonoBehaviour<EffectAdditive3DCameraManager>.Instance.On();

            // Destroy with a delay schedules the removal, so no coroutine or timer is needed here.
            Destroy(gameObject, effectSecond);
        }

        void OnDestroy() {
            // 加算エフェクト用のカメラをOFFにする
            SceneSelririxMonoBehaviour<EffectAdditiveCameraManager>.Instance.Off();
            SceneSelririxMonoBehaviour<EffectAdditive3DCameraManager>.Instance.Off();
        }
    }
}
