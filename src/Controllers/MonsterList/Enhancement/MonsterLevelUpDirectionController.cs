// Rewritten from its callers: the level-up panel of the enhancement direction.
using UnityEngine;
using System;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList.Enhancement
{
    /// <summary>
    /// Shows the level-up of one enhancement: the exp gauge fills from the before state to the
    /// after state, the level counts up, and the parameters switch to the after values at the end.
    /// </summary>
    public class MonsterLevelUpDirectionController : SelririxMonoBehaviour
    {
        public MonsterExpGaugeController monsterExpGaugeController;
        public Text levelText;
        public Text expText;
        public Text lifePointText;
        public Text attackPowerText;
        public Text curePowerText;
        public Text speedText;
        public float levelUpSeconds = 1.5f;

        private BasicTweenPlayer tweenPlayer;
        private WrappedUserMonster afterUserMonster;

        public void Initialize(
            WrappedUserMonster beforeUserMonster,
            WrappedUserMonster afterUserMonster)
        {
            this.tweenPlayer = GetComponentOrAddComponent<BasicTweenPlayer>();
            this.afterUserMonster = afterUserMonster;
            this.monsterExpGaugeController.Initialize(beforeUserMonster, afterUserMonster);
            SetLevel(beforeUserMonster.GetCurrentLevel().level, beforeUserMonster.IsLevelMax());
            this.expText.text = "+{0}".Formats(0);
            SetParameters(beforeUserMonster);
        }

        /// <summary>
        /// onFinish runs once the gauge has reached the after state, or at once after Skip.
        /// </summary>
        public void Render(Action onFinish)
        {
            this.monsterExpGaugeController.Progress(levelUpSeconds,
                rest => this.expText.text = "+{0}".Formats(this.monsterExpGaugeController.AddedExp),
                (monster, isMax) => SetLevel(monster.GetCurrentLevel().level, isMax),
                () => {
                    this.expText.text = "+{0}".Formats(this.monsterExpGaugeController.GotExp);
                    SetParameters(this.afterUserMonster);
                    onFinish();
                });
        }

        public void Skip()
        {
            this.monsterExpGaugeController.Skip();
        }

        public void FadeIn(Action callback)
        {
            gameObject.SetActive(true);
            tweenPlayer.Play("In", callback);
        }

        public void FadeOut(Action callback)
        {
            tweenPlayer.Play("Out", () => {
                gameObject.SetActive(false);
                if (callback != null)
                {
                    callback();
                }
            });
        }

        private void SetLevel(int level, bool isMax)
        {
            this.levelText.text = isMax ? "Lv.MAX" : "Lv.{0}".Formats(level);
        }

        private void SetParameters(WrappedUserMonster wrappedUserMonster)
        {
            this.lifePointText.text = "{0}".Formats(wrappedUserMonster.LifePoint);
            this.attackPowerText.text = "{0}".Formats(wrappedUserMonster.AttackPower);
            this.curePowerText.text = "{0}".Formats(wrappedUserMonster.CurePower);
            this.speedText.text = "{0}".Formats(wrappedUserMonster.Speed);
        }
    }
}
