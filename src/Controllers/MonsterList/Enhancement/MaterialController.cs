/*
 * Animates one material icon being absorbed into the base. Awake hides both images, Initialize
 * shows the monster's icon, and MaterialIn swaps that icon for the second image, plays a sound and
 * the "MaterialIn" tween, then hides everything and runs the optional callback.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using Selririx;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.MonsterList.Enhancement
{
    public class MaterialController : SelririxMonoBehaviour
    {
        public GameObject flashPrefab;
        public Image monsterIconImage;
        public Image startIconImage;

        private BasicTweenPlayer tweenPlayer;

        private void Awake()
        {
            this.tweenPlayer = GetComponent<BasicTweenPlayer>();
            SetHidden();
        }

        public void Initialize(Monster monster)
        {
            this.monsterIconImage.enabled = true;
            this.monsterIconImage.sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(monster.GetBattleImageId());
        }

        public void SetHidden()
        {
            this.monsterIconImage.enabled = false;
            this.startIconImage.enabled = false;
        }

        public void MaterialIn(Action callback = null)
        {
            StartCoroutine(RenderAnimation(callback));
        }

        /// <summary>
        /// The flash is spawned with no parent at the icon's position. The icons swap after 0.2s
        /// and the sound follows 0.1s later. The flash is destroyed and the images hidden only when
        /// the tween completes, and only after that is a non-null callback run.
        /// </summary>
        private IEnumerator RenderAnimation(Action callback)
        {
            GameObject effect = Instantiate(flashPrefab, transform.position, transform.rotation) as GameObject;

            yield return new WaitForSeconds(0.2f);

            this.monsterIconImage.enabled = false;
            this.startIconImage.enabled = true;

            yield return new WaitForSeconds(0.1f); 

            AudioManager.PlayForSE(SEKey.BattlePlayerNormalAttack);

            tweenPlayer.Play("MaterialIn", () =>
            {
                Destroy(effect);
                SetHidden();
                if (callback != null)
                {
                    callback.Invoke();
                }
            });
        }
    }
}
