/*
 * Runs the explanation that follows the first monster selection as one UniRx chain of coroutines:
 * a talk, an overlay on the menu button, switching the menu to the Gacha layout, restricted taps
 * on the monsters button and then the monster list button, and finally a tutorial status update.
 * Each SelectMany step starts only after the previous one completes, and AddTo ties the
 * subscription to this component's lifetime.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UniRx;

namespace Selririx.Moefan.Controllers.Tutorial.MonsterSelect1Result
{
    public class TutorialMonsterSelect1ResultController : TutorialSimpleController
    {
        public GameObject showMenuOverlay;

        /// <summary>
        /// Set by the overlay's setup callback and closed by the setup of the monsters-button step,
        /// so the overlay stays up until that tap begins.
        /// </summary>
        private LimitedTapOverlayController showMenuOverlayController;

        public void StartExplainTutorial()
        {
            var prefix = "MonsterSelect1Result";

            // The talk key resolves to MonsterSelect1Result/Explain1 through Formats.
            Observable.FromCoroutine(() => StartTalk("{0}/Explain1".Formats(prefix), true, null, null, false))
                .SelectMany(
                        StartOverlay(
                            showMenuOverlay,
                            showMenuOverlay.GetComponent<Button>(),
                            c =>
                            {
                                c.ShowBlackBoard = false;
                                c.SetCameraDepth(limitedTapCameraDepth);
                                this.showMenuOverlayController = c;
                            })
                        )
                .SelectMany(this.ShowMenu)
                .SelectMany(
                        this.StartLimitedTapLazily(
                            () => this.container.MonstersGameObject,
                            () => this.container.MonstersButton,
                            c =>
                            {
                                this.showMenuOverlayController.Close();
                                c.ShowArrowPosition = ArrowPosition.Top;
                            }))
                .SelectMany(
                        this.StartLimitedTapLazily(
                            () => this.container.MonsterListGameObject,
                            () => this.container.MonsterListButton,
                            c =>
                            {
                                c.ShowArrowPosition = ArrowPosition.Top;
                            }))
                .SelectMany(this.FinishTutorial)
                .Subscribe()
                .AddTo(this);

        }

        IEnumerator ShowMenu()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLayout(GlobalMenuManager.Layout.Gacha);

            // Holds the chain for one second after the layout switch, before the first tap step
            // starts.
            yield return new WaitForSeconds(1.0f);
        }
        IEnumerator FinishTutorial()
        {
            ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.UpdateTutorialStatus(User.TutorialStatus.MonsterList1);
            yield return null; // 今の所何もする必要がない
        }
    }
}
