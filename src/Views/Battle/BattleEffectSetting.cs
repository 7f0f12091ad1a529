/*
 * Sits on an effect object and keeps the additive effect cameras on while that object exists.
 * Effect runs for effectSecond seconds and starts the given reaction coroutine at each time listed
 * in reactionCallSecond. With no listed times, it waits the full duration and then runs the
 * reaction inline. In both cases the object is destroyed at the end, and OnDestroy then turns the
 * cameras off again.
 */
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle {

    public class BattleEffectSetting : SelririxMonoBehaviour {

        public float effectSecond;
        public System.Collections.Generic.List<float> reactionCallSecond;
        public bool isInTargetObject;

        void Start() {
            // 加算エフェクト用のカメラをONにする
            SceneSelririxMonoBehaviour<EffectAdditiveCameraManager>.Instance.On();
            SceneSelririxMonoBehaviour<EffectAdditive3DCameraManager>.Instance.On();
        }

        void OnDestroy() {
            // 加算エフェクト用のカメラをOFFにする
            SceneSelririxMonoBehaviour<EffectAdditiveCameraManager>.Instance.Off();
            SceneSelririxMonoBehaviour<EffectAdditive3DCameraManager>.Instance.Off();
        }

        public IEnumerator Effect(IEnumerator reaction) {

            float current = 0;
            // The queue is built from the list, so dequeuing never changes the serialized
            // reactionCallSecond.
            System.Collections.Generic.Queue<float> q = new System.Collections.Generic.Queue<float>(reactionCallSecond);
            if (q.Count > 0) {
                float nextReaction = q.Dequeue();

                while (current < effectSecond) {
                    current += Time.deltaTime;
                    if (current >= nextReaction) {
                        // The reaction runs as its own coroutine, so this loop keeps counting time
                        // without waiting for it.
                        StartCoroutine(reaction);
                        if (q.Count > 0) {
                            nextReaction = q.Dequeue();
                        } else {
                            // Once the queue is empty, the next time is pushed past effectSecond
                            // so no further reaction starts. For example, effectSecond 2 gives 3,
                            // which current never reaches inside the loop.
                            nextReaction = effectSecond + 1;
                        }
                    }
                    yield return new WaitForEndOfFrame();
                }
            } else {

                // Here the reaction runs inline after the wait, so Destroy happens only after it
                // has finished.
                yield return new WaitForSeconds(effectSecond);

                while (reaction.MoveNext()) {
                    yield return reaction.Current;
                }
            }

            // 時間を過ぎたら、エフェクトを消す
            Destroy(gameObject);
        }
    }
}
