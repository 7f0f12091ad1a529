/*
 * Presents a full-screen showcase of a monster, either its battle sprite or an emote character,
 * inside a pinch viewer that allows zooming and panning. Initialize stores the monster and the
 * mode. Render shows the chosen mode using a sprite supplied by the caller. Finalize resets the
 * viewer, the image and the emote container so the next Initialize starts clean. In emote mode,
 * DoRandomEmoteAction plays a randomly chosen timeline at most once per second.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Touch;

namespace Selririx.Moefan.Controllers.Common.MonsterCell.Detail
{
    public class UserMonsterDetailWindowShowCaseController : SelririxMonoBehaviour
    {
        public PinchViewer pinchViewer;
        public Image battleImage;
        public GameObject ui;

        public GameObject emoteContainer;
        public GameObject emoteCharacterPrefab;
        [SortingLayer, SerializeField]
        public string layerName;
        [SerializeField]
        public int sortingOrder;
        public Vector2 emotePosition;

        private Monster monster;
        private GameObject emoteCharacterInstance;
        private CanvasEmoteCharacterController emoteController;
        private Canvas rootCanvas;
        private Configuration configuration;
        /// <summary>
        /// Starts far in the past so the first emote action is never throttled.
        /// </summary>
        private float lastEmoteActionTime = -999;

        public bool Initialized { get; private set; }
        public enum ViewType {
            Battle,
            Emote
        }
        /// <summary>
        /// Has a public setter so an initialized showcase can switch mode without being initialized
        /// again.
        /// </summary>
        public ViewType CurrentViewType { get; set; }
        /// <summary>
        /// Six timeline names passed to the emote controller. DrawTimeline picks one at random with
        /// equal odds.
        /// </summary>
        private string[] RandomTimelines = { "笑い", "照れ", "驚き", "嬉しい", "恥戸惑い", "疑問" };

        public void DoRandomEmoteAction() {
            if (!this.Initialized) {
                return;
            }
            if (this.CurrentViewType != ViewType.Emote) {
                return;
            }
            // This stays null until an emote render has instantiated the character.
            if (this.emoteController == null) {
                return;
            }
            // Real time since startup is unaffected by Time.timeScale, so the one-second gap holds
            // even when game time is scaled.
            float currentShownTime = Time.realtimeSinceStartup;
            if(currentShownTime - this.lastEmoteActionTime < 1.0f) {
                return;
            }
            this.emoteController.PlayEmotion(this.DrawTimeline());
            this.lastEmoteActionTime = currentShownTime;
        }

        private string DrawTimeline() {
            System.Random random = new System.Random();
            int index = random.Next(this.RandomTimelines.Length);
            return this.RandomTimelines[index];
        }

        public void Initialize(Configuration configuration, Monster monster, Canvas rootCanvas , ViewType viewType)
        {
            // A second Initialize is ignored until Finalize runs, so showing a different monster
            // needs a Finalize first.
            if (Initialized) {
                return;
            }
            this.lastEmoteActionTime = -999;
            this.configuration = configuration;
            this.monster = monster;
            this.rootCanvas = rootCanvas;
            CurrentViewType = viewType;
            battleImage.color = Color.clear;
            this.battleImage.overrideSprite = null;
            ui.SetActive(false);
            Initialized = true;
        }

        public void Finalize() {
            if (!Initialized) {
                return;
            }
            this.pinchViewer.Finalize();
            this.battleImage.color = Color.clear;
            this.battleImage.overrideSprite = null;
            ui.SetActive(false);
            if (emoteCharacterInstance != null) {
                Destroy(emoteCharacterInstance);
                emoteCharacterInstance = null;
                emoteController = null;
                // The pinch viewer moves and scales the container, so its transform is reset
                // before the next emote character is parented to it.
                emoteContainer.transform.localScale = new Vector3(1, 1, 1);
                emoteContainer.transform.localPosition = new Vector3(0, 0, 0);
            }
            Initialized = false;
        }

        public void Render(Sprite monsterBattleSprite) {
            if (!Initialized) {
                return;
            }
            ui.SetActive(true);
            switch (CurrentViewType) {
                case ViewType.Battle:
                    RenderWithViewTypeBattle(monsterBattleSprite);
                    break;
                case ViewType.Emote:
                    RenderWithViewTypeEmote();
                    break;
                default:
                    throw new InvalidOperationException("unsupport ImageType: " + CurrentViewType);
            }
        }

        private void RenderWithViewTypeBattle(Sprite monsterBattleSprite)
        {
            battleImage.overrideSprite = monsterBattleSprite;
            battleImage.color = Color.white;

            // Battle mode allows zoom up to 3x, with every pan limit at 1.
            this.pinchViewer.maxScaleX = 3.0f;
            this.pinchViewer.maxScaleY = 3.0f;
            this.pinchViewer.moveToLimitScale = 1.0f;
            this.pinchViewer.moveToLimitScaleUP = 1.0f;
            this.pinchViewer.moveToLimitScaleDOWN = 1.0f;

            this.pinchViewer.target = this.battleImage.gameObject;
            this.pinchViewer.Initialize();
        }

        private void RenderWithViewTypeEmote()
        {
            battleImage.color = Color.clear;
            this.pinchViewer.maxScaleX = 2.0f;
            this.pinchViewer.maxScaleY = 2.0f;
            this.pinchViewer.moveToLimitScale = 1.6f;
            // On a 1920x1080 screen the aspect is about 1.78 and base_width is 1080. The upper
            // limit becomes (1080 - 1498.5) / -837 = 0.5 and the lower limit (1080 - 3480) / -2400
            // = 1.0. Screens with a smaller aspect give a larger base_width and smaller limits: at
            // 4:3 they are about 0.07 and 0.85.
            float aspect = this.GetAspect();
            float base_width = 1920 / aspect;
            this.pinchViewer.moveToLimitScaleUP = ((base_width- 1498.5f) / -837f);
            this.pinchViewer.moveToLimitScaleDOWN = ((base_width - 3480f) / - 2400f);

            this.pinchViewer.target = emoteContainer;
            // An existing character is already loaded, so the viewer is initialized at once. A new
            // character initializes the viewer only after its async load finishes.
            if (emoteCharacterInstance != null)
            {
                this.pinchViewer.Initialize();
            }
            else
            {
                emoteCharacterInstance = Instantiate(emoteCharacterPrefab);
                emoteContainer.AppendChild(emoteCharacterInstance, false);
                emoteController = emoteCharacterInstance.GetComponent<CanvasEmoteCharacterController>();
                emoteController.Initialize(rootCanvas, layerName, sortingOrder, emotePosition, configuration);
                emoteController.AnsyncLoad(this.monster, ()=>
                {
                    this.pinchViewer.Initialize();
                });
            }
        }

        private float GetAspect()
        {
            return (float)Screen.width / (float)Screen.height;
        }

    }
}
