/*
 * Plays the evolution animation. Initialize must run before Render: it loads the battle image of
 * the pre-evolution monster, keeps the evolved monster, and gives the renderer its own copy of the
 * material. Render stores the finish callback and starts the coroutine. The coroutine plays a
 * move-up tween, spawns spell circles with a sound, then adds an energy effect with a fade-out,
 * and finally fades the global menu out. Inside the fade callback it removes the spell circles and
 * hands the evolved monster to a monster-get direction, whose completion calls the stored
 * onFinish.
 */
using System;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterGet;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Selririx.Moefan.Controllers.MonsterList.Evolution {
    public class Studio2Controller : SelririxMonoBehaviour {

        public SpriteRenderer monsterSpriteRenderer;
        public Material monsterSpriteMaterial;
        public BasicTweenPlayer monsterTweenPlayer;

        public GameObject spellCirclesPrefab;
        public GameObject enegryInPrefab;
        public GameObject monsterGetDirectorPrefab;

        private Sprite beforeMonsterSprite;
        private WrappedUserMonster afterUserMonster;

        private bool isFirst;

        private Action onFinish;

        public void Initialize (WrappedUserMonster beforeUserMonster, WrappedUserMonster afterUserMonster, bool isFirst) {
            this.beforeMonsterSprite = MonsterResourceManager.Instance.ReadBattleImage (beforeUserMonster.UserMonster.monster.GetBattleImageId ());
            this.afterUserMonster = afterUserMonster;
            this.isFirst = isFirst;

            // Per-instance copy, so changes made through this renderer's material leave the shared
            // monsterSpriteMaterial asset unchanged.
            monsterSpriteRenderer.material = new Material (monsterSpriteMaterial);
            monsterSpriteRenderer.sprite = beforeMonsterSprite;
        }

        public void Render (Action onFinish) {
            // The callback is kept in a field so the nested completion callback at the end of the
            // coroutine can reach it.
            this.onFinish = onFinish;
            StartCoroutine (RenderAnimation ());
        }

        /// <summary>
        /// The waits total 1 + 2 + 1.5 = 4.5 seconds before the 0.5 second global fade-out begins.
        /// </summary>
        private IEnumerator RenderAnimation () {
            // ちから
            monsterTweenPlayer.Play ("MoveUp");

            yield return new WaitForSeconds (1f);

            // スペルサークル-回転
            var spellCirclesObj = GameObject.Instantiate (spellCirclesPrefab);
            gameObject.AppendChild (spellCirclesObj, false);

            AudioManager.PlayForSE (SEKey.EvolveProgress);

            yield return new WaitForSeconds (2f);

            // 吸収エフェクト
            var enegryInObj = GameObject.Instantiate (enegryInPrefab);
            gameObject.AppendChild (enegryInObj, false);

            // フェードアウト
            monsterTweenPlayer.Play ("FadeOut");

            yield return new WaitForSeconds (1.5f);

            AudioManager.PlayForSE (SEKey.EvolveProgressFinish);

            // 黒背景ありモンスターゲット演出へ行きたいが、簡易に再生させてからモンスターゲット演出に行く
            GlobalMenuManager.Instance.FadeOut (0.5f, () => {
                // スペルサークル-破棄
                GameObject.Destroy (spellCirclesObj);

                var obj = GameObject.Instantiate (monsterGetDirectorPrefab);
                gameObject.AppendChild (obj, false);

                var monsterGetDirectionController = obj.GetComponent<MonsterGetDirectionController> ();
                // The direction shows the evolved monster with a black background colour, and the
                // next line sets the evolution sound type before Render.
                monsterGetDirectionController.Initialize (afterUserMonster, false, Color.black);
                monsterGetDirectionController.SEType = MonsterGetDirectionController.SoundType.Evolution;
                monsterGetDirectionController.Render (() => {
                    onFinish ();
                });
            });
        }

    }
}
