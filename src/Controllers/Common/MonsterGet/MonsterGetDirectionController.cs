/*
 * Plays the reveal sequence shown when a monster is obtained or evolves. The sequence covers
 * element background, rarity stars, battle image, flash and particle effects, a rarity text
 * effect, an optional first-get talk with voice, and finally the status panel. An Initialize
 * overload stores the monster and options and wires the next-step buttons; Render stores a
 * callback and starts the RenderAnimation coroutine. The step field makes the buttons ignore
 * presses until the status panel has faded in. After that, the first press moves to Completed and
 * runs the callback, after a global fade-out when isFadeOut is set. SEType chooses which finishing
 * music plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween;
using Selririx.Moefan.Views.UI;
using JsonFx.Json;
using TextFx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.Common.MonsterGet
{
    public class MonsterGetDirectionController : SelririxMonoBehaviour
    {
        public Camera directionCamera;
        public Canvas mainCanvas;
        public Image backgroundImage;
        public MeshRenderer monsterImage;
        public Material monsterMaterial;
        public CanvasRelativeScaler monsterCanvasRelativeScaler;
        public BasicTweenPlayer monsterTweenPlayer;
        public CloneTweenPlayer monsterCloneTweenPlayer;
        public GameObject flashEffectPrefab;
        public GameObject newTextEffectPrefab;
        /// <summary>
        /// Canvas-relative position given to the "new" text effect, which appears only when isFirst
        /// is set.
        /// </summary>
        public Vector2 newTextPosition;
        /// <summary>
        /// Particle prefabs picked by RenderBackgroundParticle using rarity thresholds of 5, 4 and
        /// 3; below 3 no particles are spawned.
        /// </summary>
        public GameObject backgroundParticleRarePrefab;
        public GameObject backgroundParticleSupreRarePrefab;
        public GameObject backgroundParticleHiSupreRarePrefab;
        /// <summary>
        /// Rarity text prefabs use the same thresholds, with the normal one for anything below 3.
        /// </summary>
        public GameObject rarityHiSupreRareTextEffectPrefab;
        public GameObject raritySupreRareTextEffectPrefab;
        public GameObject rarityRareTextEffectPrefab;
        public GameObject rarityNormalTextEffectPrefab;
        public Sprite fireBackgroundSprite;
        public Sprite waterBackgroundSprite;
        public Sprite aireBackgroundSprite;       
        public Sprite earthBackgroundSprite;
        public StartsController startsController;
        public TalkBalloonController talkBalloonController;
        public MonsterStatusController monsterStatusController;
        public List<Button> nextStepButtons;
        public EvolutionRouteController evolutionRouteController;
        
        /// <summary>
        /// Position and camera depth used by the three shorter Initialize overloads.
        /// </summary>
        private readonly Vector3 defaultPosition = new Vector3(100f, 0f, 0f);
        private readonly float defaultCameraDepth = 10.0f;

        /// <summary>
        /// Captured when the battle image finishes loading and written back in OnDestroy.
        /// </summary>
        private Vector3 defaultMonsterImageScale;
        private WrappedUserMonster userMonster;
        private bool isFirst;
        private Step step;
        private System.Action callback;
        /// <summary>
        /// Defaults to true; fadeOutColor matters only when this is set.
        /// </summary>
        private bool isFadeOut = true;
        private UnityEngine.Color fadeOutColor;

        private SoundType seType;

        /// <summary>
        /// Both visuals stay hidden until RenderAnimation has loaded the battle image. SE type
        /// defaults to Other, which plays the gacha finish music.
        /// </summary>
        private void Awake() {
            backgroundImage.enabled = false;
            monsterImage.enabled = false;
            seType = SoundType.Other;
        }

        public SoundType SEType {
            get {
                return seType;
            }
            set {
                seType = value;
            }
        }

        /// <summary>
        /// Uses white as the fade color and fades out on completion.
        /// </summary>
        public void Initialize(WrappedUserMonster userMonster, bool isFirst)
        {
            Initialize(userMonster, defaultPosition, defaultCameraDepth, isFirst, Color.white, true);
        }
        
        public void Initialize(WrappedUserMonster userMonster, bool isFirst, bool isFadeOut)
        {
            Initialize(userMonster, defaultPosition, defaultCameraDepth, isFirst, Color.white, isFadeOut);
        }

        public void Initialize(WrappedUserMonster userMonster, bool isFirst, Color fadeOutColor)
        {
            Initialize(userMonster, defaultPosition, defaultCameraDepth, isFirst, fadeOutColor, true);
        }

        public void Initialize(WrappedUserMonster userMonster, Vector3 position, float cameraDepth, bool isFirst, Color fadeOutColor, bool isFadeOut)
        {
            this.userMonster = userMonster;
            this.isFirst = isFirst;
            this.fadeOutColor = fadeOutColor;
            this.isFadeOut = isFadeOut;
            directionCamera.depth = cameraDepth;
            transform.position = position;

            // Listeners are added on every call rather than replaced. Repeated presses are still
            // harmless because Next acts only while step is StatusRendered and leaves that step at
            // once.
            foreach (var nextStepButton in nextStepButtons)
            {
                nextStepButton.onClick.AddListener(() => {
                    Next();
                });
            }

            // In this step Next ignores button presses.
            step = Step.Initialized;
        }

        /// <summary>
        /// Must follow Initialize, since the coroutine reads the stored monster and flags.
        /// </summary>
        public void Render(System.Action callback)
        {
            this.callback = callback;
            StartCoroutine(RenderAnimation());
        }

        private IEnumerator RenderAnimation()
        {
            // The global fade covers the frames spent on setup and loading; the matching FadeIn
            // runs once the image is ready.
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.5f);
            
            backgroundImage.sprite = SelectBackgroundSprite(userMonster.UserMonster.monster.GetElement());

            // Each sub-controller is set up in its own frame, with one end-of-frame wait between
            // them.
            yield return new WaitForEndOfFrame();
            startsController.Initialize(userMonster.UserMonster.monster.rarity);

            yield return new WaitForEndOfFrame();
            monsterStatusController.Initialize(userMonster);

            yield return new WaitForEndOfFrame();
            evolutionRouteController.SetEvolutionRoute(userMonster);

            yield return new WaitForEndOfFrame();
            bool loading = true;
            // The callback copies monsterMaterial so the shared material asset keeps its texture.
            // It also gives the scaler the texture size in pixels. The loop below polls the flag
            // every frame, so the sequence waits here until the callback has run.
            ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.AnSyncReadBattleImage(userMonster.Monster.GetBattleImageId(), sprite =>
            {
                defaultMonsterImageScale = monsterImage.transform.localScale;
                monsterImage.material = new Material(monsterMaterial);
                monsterImage.material.mainTexture = sprite.texture;
                monsterCanvasRelativeScaler.relativePixcel = new Vector2(sprite.texture.width, sprite.texture.height);
                loading = false;
            });
            while (loading)
            {
                yield return new WaitForEndOfFrame();
            }

            backgroundImage.enabled = true;
            monsterImage.enabled = true;
            AudioManager.PlayForSE(SEKey.EvolveFinish);
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(0.5f);
        
            // Timings from here are as follows. After 0.05 s come the particles and flash. After
            // 0.1 s come four PowerIn clone tweens, 0.05 s apart. The stars render, and 1 s later
            // the rarity text starts.
            monsterTweenPlayer.Play("FadeIn");

            yield return new WaitForSeconds(0.05f);
  
            RenderBackgroundParticle();

            var flashEffectObj = GameObject.Instantiate(flashEffectPrefab);
            gameObject.AppendChild(flashEffectObj);
            
            yield return new WaitForSeconds(0.1f);

            monsterCloneTweenPlayer.Play("PowerIn");
            
            yield return new WaitForSeconds(0.05f);
            
            monsterCloneTweenPlayer.Play("PowerIn");
            
            yield return new WaitForSeconds(0.05f);
            
            monsterCloneTweenPlayer.Play("PowerIn");
            
            yield return new WaitForSeconds(0.05f);
            
            monsterCloneTweenPlayer.Play("PowerIn");
            
            startsController.Render();
            
            yield return new WaitForSeconds(1f);

            var rarityTextEffectObj = GameObject.Instantiate(SelectRarityTextEffectPrefab(userMonster.UserMonster.monster.rarity));
            gameObject.AppendChild(rarityTextEffectObj);
            
            var textFxNative = rarityTextEffectObj.GetComponent<TextFxNative>();
            // When the rarity text animation completes, this decides the next stage. On a first
            // get, it spawns the "new" effect and, if a scenario file exists, shows the talk
            // balloon with voice before the status. Otherwise the status starts straight away.
            textFxNative.AnimationManager.PlayAnimation(() => {
                if (isFirst)
                {
                    var newTextEffectObj = GameObject.Instantiate(newTextEffectPrefab);
                    gameObject.AppendChild(newTextEffectObj);
            
                    var newTextCanvasRelativePositioner = newTextEffectObj.GetComponent<CanvasRelativePositioner>();
                    newTextCanvasRelativePositioner.canvas = mainCanvas;
                    newTextCanvasRelativePositioner.relativePosition = newTextPosition;
                    
                    var serifFile = ApplicationSelririxMonoBehaviour<Managers.MonsterResourceManager>.Instance.ReadFirstGetScenario(userMonster.UserMonster.monster.GetImageId());
                    // A null or empty file means no scenario, which falls through to the status
                    // directly.
                    var scenario = string.IsNullOrEmpty(serifFile) ? null : JsonReader.Deserialize<FirstGetScenario>(serifFile);
                    
                    if (scenario != null)
                    {
                        // When the balloon finishes, it is hidden, the voice is stopped once
                        // hiding completes, and the status sequence starts.
                        talkBalloonController.DisplayOn(userMonster.UserMonster.monster.name, scenario.talk, () => {
                            talkBalloonController.DisplayOff(() => {
                                AudioManager.StopVoice();
                            });
                            StartCoroutine(RenderStatus());
                        });

                        var audioClip = ApplicationSelririxMonoBehaviour<Managers.MonsterResourceManager>.Instance.ReadVoice(userMonster.Monster.GetImageId(), scenario.voice);
                        AudioManager.PlayForVoice(audioClip);
                    }
                    else
                    {
                        StartCoroutine(RenderStatus());
                    }
                }
                else
                {
                    StartCoroutine(RenderStatus());
                }
            });

            // Runs 0.5 s after the rarity text starts, independently of that animation's
            // completion callback.
            yield return new WaitForSeconds(0.5f);
            switch (seType)
            {
                case SoundType.Evolution:
                    AudioManager.PlayForSE(ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadME(MEKey.EvolveFinish));
                    break;
                case SoundType.Other:
                    // Rarity 4 and above gets the super-rare finish music; lower rarities get the
                    // standard one.
                    if (userMonster.Monster.rarity >= 4)
                    {

                        AudioManager.PlayForSE(ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadME(MEKey.GachaFinishForSuperRare));
                    }
                    else
                    {
                        AudioManager.PlayForSE(ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadME(MEKey.GachaFinish));

                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Only when the status panel's fade-in ends does step become StatusRendered and the
        /// buttons start to respond.
        /// </summary>
        private IEnumerator RenderStatus()
        {
            monsterTweenPlayer.Play("Slide");    
            yield return new WaitForSeconds(0.2f);
            monsterStatusController.FadeIn(() => {
                step = Step.StatusRendered;
            });
        }
        
        private void Next()
        {
            // Step is set to Completed before the callback so that presses during the fade-out are
            // ignored.
            if (step == Step.StatusRendered)
            {
                step = Step.Completed;
                
                if (isFadeOut) {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.3f, fadeOutColor, () => {
                        callback();
                    });
                } else {
                    callback();
                }
            }
        }

        /// <summary>
        /// For example, rarity 4 spawns the super-rare particles and rarity 2 spawns nothing.
        /// </summary>
        public void RenderBackgroundParticle() {
            GameObject backgroundParticlePrefab = null;
            if(userMonster.Monster.rarity >= 5) {
                backgroundParticlePrefab = backgroundParticleHiSupreRarePrefab;
            } else if (userMonster.Monster.rarity >= 4) {
                backgroundParticlePrefab = backgroundParticleSupreRarePrefab;
            } else if (userMonster.Monster.rarity >= 3) {
                backgroundParticlePrefab = backgroundParticleRarePrefab;
            }
            
            if(backgroundParticlePrefab != null) {
                var backgroundParticleObj = GameObject.Instantiate(backgroundParticlePrefab);
                gameObject.AppendChild(backgroundParticleObj);
            }
        }

        private GameObject SelectRarityTextEffectPrefab(int rarity) {
            if(rarity >= 5) {
                return rarityHiSupreRareTextEffectPrefab;
            } else if (rarity >= 4) {
                return raritySupreRareTextEffectPrefab;
            } else if (rarity >= 3) {
                return rarityRareTextEffectPrefab;
            } else {
                return rarityNormalTextEffectPrefab;
            }
        }

        /// <summary>
        /// Any element other than these four throws, which stops RenderAnimation before the stars
        /// or status are set up.
        /// </summary>
        private Sprite SelectBackgroundSprite(Element element)
        {
            switch (element)
            {
                case Element.Fire:
                    return fireBackgroundSprite;
                case Element.Water:
                    return waterBackgroundSprite;
                case Element.Air:
                    return aireBackgroundSprite;
                case Element.Earth:
                    return earthBackgroundSprite;
                default:
                    throw new InvalidEnumArgumentException("unsupported element");
            }
        }
  
        private void OnDestroy()
        {
            monsterImage.transform.localScale = defaultMonsterImageScale;
        }

        /// <summary>
        /// Initialize sets Initialized, RenderStatus sets StatusRendered, and Next sets Completed.
        /// </summary>
        public enum Step
        {
            Awake,
            Initialized,
            StatusRendered,
            Completed,
        }

        /// <summary>
        /// Shape of the first-get JSON: talk is the balloon text, and voice is passed to ReadVoice
        /// together with the image id.
        /// </summary>
        public class FirstGetScenario {
            public string talk;
            public string voice;
        }

        /// <summary>
        /// Evolution plays the evolve-finish music; Other picks a gacha finish by rarity.
        /// </summary>
        public enum SoundType {
            Evolution,
            Other,
        }
    }
}
