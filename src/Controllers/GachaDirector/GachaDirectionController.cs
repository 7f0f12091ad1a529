/*
 * Plays the summon animation for one draw result and reports through a callback when it ends.
 * Initialize decides a DirectionProperty from the result: its category picks colors and effect
 * prefabs, and its stone count goes to the root stone. Initialize must run before Render. Render
 * shows the idle scene and waits for a tap on nextButton, and the step field gates taps so only
 * the waiting-to-start step begins the sequence. The sequence breaks the stone, layers circle,
 * glint and energy effects on timed waits, then fades out, destroys the effects and calls the
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using System;
using System.Collections;
using Selririx.Moefan.Views.UI;
using Selririx.Moefan.Data.Dao;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Enums;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.Common.MonsterCell;

namespace Selririx.Moefan.Controllers.GachaDirector {
    /// <summary>
    /// 召喚演出全体の制御
    /// </summary>
    public class GachaDirectionController : SelririxMonoBehaviour
    {
        public GameObject studio2;

        public Image backgroundImage;

        public Color backgroundColor;
        public Color freeBackgroundColor;

        public GameObject starDustEffectPrefab;
        public GameObject starDustEffectPrefab2;
        public GameObject freeStarDustEffectPrefab;

        public GameObject tapTextEffectPrefab;

        public Vector3 tapTextPosition;

        public GameObject magicCirclePrefab;		//img_gacha_circle1）
        public GameObject magicCirclePrefab2;

        public GameObject spellCirclesPrefab;		//emt_gacha_circle1)
        public GameObject spellCirclesPrefab2;		//emt_gacha_circle2)

        public GameObject glintEffectPrefab;		//PF_ガチャからの白フェード
        public GameObject enargyInEffectPrefab;		//エフェクト＿ガチャ時_光　吸い込まれる

        public RootStoneController rootStoneController;

        public Button nextButton;

        /// <summary>
        /// Supplied by Initialize and used only for the charged-draw category lottery.
        /// </summary>
        private LotteryService lotteryService;

        private Configuration configuration;

        /// <summary>
        /// このオブジェクトでだけ使う召喚演出用の引き当て情報
        /// Model層に持たせる必要的なもの、共通的なものではないので、クラスもここで定義する
        /// </summary>
        public class DirectionProperty {
            /// <summary>
            /// 演出のカテゴリ
            /// </summary>
            public enum Category {
                Level1, Level2, Level3, Level4
            }

            /// <summary>
            /// 召喚した石の数
            /// </summary>
            public enum StoneCount {
                Single, Multi
            }
            
            /// <summary>
            /// 演出のカテゴリ
            /// </summary>
            public Category category;

            /// <summary>
            /// 召喚した石の数
            /// </summary>
            public StoneCount stoneCount;
        }

        /// <summary>
        /// Decided once in Initialize. The background, star dust, circle prefabs and root stone all
        /// read it.
        /// </summary>
        private DirectionProperty directionProperty;

        /// <summary>
        /// Direct must run first because the background and root stone read directionProperty. Taps
        /// stay ignored until RenderIdling moves step to WaitTapStart.
        /// </summary>
        public void Initialize(LotteryService lotteryService, Configuration configuration, GachaDrawResult result)
        {
            this.lotteryService = lotteryService;
            this.configuration = configuration;
            this.directionProperty = Direct(result);
            InitializeBackground();
            rootStoneController.Initialize(directionProperty);
            step = Step.Initialized;
        }

        /// <summary>
        /// Public, but it reads directionProperty, so it only works after Direct has run in
        /// Initialize.
        /// </summary>
        public void InitializeBackground()
        {
            this.backgroundImage.color = DesignBackgroundColor(directionProperty);
        }

        private enum Step
        {
            /// <summary>
            /// 初期状態
            /// </summary>
            Awake,

            /// <summary>
            /// 初期化を終えました
            /// </summary>
            Initialized,

            /// <summary>
            /// 開始するためのタッチを受け付ける
            /// </summary>
            WaitTapStart,

            /// <summary>
            /// 開始しました
            /// </summary>
            Started,

            /// <summary>
            /// 終了させるためのタッチを受け付ける
            /// </summary>
            Finish,
        }

        private GameObject tapTextObj;
        private GameObject starDustEffectObj;

        private Step step;

        /// <summary>
        /// Set by Render. Finish calls it directly, so Render has to run before the sequence can
        /// end.
        /// </summary>
        private Action onFinish;

        public void Render(Action onFinish)
        {
            this.onFinish = onFinish;
            StartCoroutine(RenderIdling());
        }

        /// <summary>
        /// step becomes WaitTapStart only at the end, so taps are ignored until the 0.3 s wait has
        /// passed and the tap text is shown.
        /// </summary>
        private IEnumerator RenderIdling(){
            RenderStarDust();

            rootStoneController.RenderIdling();

            yield return new WaitForSeconds(0.3f);

            this.tapTextObj = Instantiate(tapTextEffectPrefab) as GameObject;
            var textFX = tapTextObj.GetComponent<TextFx.TextFxNative>();
            textFX.SetFont(DownloadableTextInjector.LoadDefaultFont());
            this.tapTextObj.transform.localPosition = tapTextPosition;
            this.studio2.AppendChild(tapTextObj, false);

            this.nextButton.onClick.AddListener(() => {Next();});

            this.step = Step.WaitTapStart;
        }

        private void RenderStarDust(){
            GameObject prefab = DesignStarDustEffect(directionProperty);
            this.starDustEffectObj = Instantiate(prefab) as GameObject;
            this.studio2.AppendChild(starDustEffectObj, false);
        }

        private IEnumerator RenderDrawGacha()
        {
            // Set before the break, so further taps fall into the Started case and do nothing.
            step = Step.Started;
            // The circle sequence starts only from the stone-break callback.
            this.rootStoneController.RenderBreak(() => {
                StartCoroutine(RenderMagicCircle());
            });

            yield return new WaitForSeconds(0.1f);
        }

        /// <summary>
        /// Timeline after the stone breaks: magic circle at 0 s, spell circles at 0.5 s, sound plus
        /// glint and energy effects at 2.0 s, then a 0.3 s fade-out starting at 3.5 s.
        /// </summary>
        private IEnumerator RenderMagicCircle() {
            
            GameObject magicCirclePrefab = DesignMagicCircleEffect(directionProperty);
            GameObject magicCircleObj = Instantiate(magicCirclePrefab) as GameObject;
            this.studio2.AppendChild(magicCircleObj, false);

            yield return new WaitForSeconds(0.5f);

            GameObject spellPrefab = DesignSpellCircleEffect(directionProperty);
            GameObject spellCirclesObj = Instantiate(spellPrefab) as GameObject;
            this.studio2.AppendChild(spellCirclesObj, false);

            yield return new WaitForSeconds(1.5f);
            
			AudioManager.PlayForSE(SEKey.GachaSE2);
            
            GameObject glintEffectObj = Instantiate(glintEffectPrefab) as GameObject;
            this.studio2.AppendChild(glintEffectObj, false);
            
            GameObject energyEffectObj = Instantiate(enargyInEffectPrefab) as GameObject;
            this.studio2.AppendChild(energyEffectObj, false);

            yield return new WaitForSeconds(1.5f);
            // The effects are destroyed and Finish is called only after the fade completes, so
            // teardown happens on a faded screen.
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.3f, () =>{
				GameObject.Destroy(spellCirclesObj);
				GameObject.Destroy(glintEffectObj);
				GameObject.Destroy(energyEffectObj);
				GameObject.Destroy(starDustEffectObj);
				Finish();
			});
        }

        private void Next(){
            // Only WaitTapStart and Finish react. Taps in Awake, Initialized or Started do
            // nothing.
            switch (step)
            {
                case Step.Awake:
                    break;
                case Step.Initialized:
                    break;
                case Step.WaitTapStart:
                    StartAnimation();
                    break;
                case Step.Started:
                    break;
                case Step.Finish:
                    Finish();
                    break;
            }
        }

        private void StartAnimation()
        {
            // YES！と書いた文字を削除
            GameObject.Destroy(tapTextObj);
			
			// Speeds up the star dust particles as the draw begins, with child particle systems
			// set to 2.0.
			ParticleSystem starDustEffectParticle = starDustEffectObj.GetComponent<ParticleSystem>();
			starDustEffectParticle.playbackSpeed = 3.0f;
			ParticleSystem[] subStarDustEffectParticle = starDustEffectObj.GetComponentsInChildren<ParticleSystem>();
            foreach(ParticleSystem p in subStarDustEffectParticle){
				p.playbackSpeed = 2.0f;
			}

            StartCoroutine(RenderDrawGacha());
        }

        private void Finish()
        {
            this.onFinish();
        }

        /// <summary>
        /// Level4 gets the second spell circle prefab, and Level1 to Level3 share the first.
        /// </summary>
        private GameObject DesignSpellCircleEffect(DirectionProperty property)
        {
            switch (property.category)
            {
                case DirectionProperty.Category.Level4:
                    return this.spellCirclesPrefab2;
                default:
                    return this.spellCirclesPrefab;
            }
        }

        /// <summary>
        /// Level4 gets the second magic circle prefab, and every other category gets the first.
        /// </summary>
        private GameObject DesignMagicCircleEffect(DirectionProperty property)
        {
            switch (property.category)
            {
                case DirectionProperty.Category.Level4:
                    return this.magicCirclePrefab2;
                default:
                    return this.magicCirclePrefab;
            }
        }

        /// <summary>
        /// Free draws (Level1) get freeBackgroundColor, and Level2 to Level4 get backgroundColor.
        /// </summary>
        private Color DesignBackgroundColor(DirectionProperty property)
        {
            switch (property.category)
            {
                case DirectionProperty.Category.Level1:
                    return this.freeBackgroundColor;
                default:
                    return this.backgroundColor;
            }
        }

        /// <summary>
        /// Level1 uses the free prefab, Level2 the first charged prefab, and Level3 and Level4 the
        /// second.
        /// </summary>
        private GameObject DesignStarDustEffect(DirectionProperty property)
        {
            switch (property.category)
            {
                case DirectionProperty.Category.Level1:
                    return this.freeStarDustEffectPrefab;
                case DirectionProperty.Category.Level2:
                    return this.starDustEffectPrefab;
                default:
                    return this.starDustEffectPrefab2;
            }
        }

        /// <summary>
        /// Free draws always get Level1, and charged draws go through the lottery.
        /// </summary>
        private DirectionProperty Direct(GachaDrawResult result)
        {
            DirectionProperty property = new DirectionProperty();
            if(result.DrawTradePatternMethod == DrawTradePatternMethod.Free){
                property.category = DirectCategoryFree();
            } else {
                property.category = DirectCategoryCharge(result);
            }

            // Exactly one monster gives Single, and any other count, zero included, gives Multi.
            if(result.gotUserMonsters.Count == 1) {
                property.stoneCount = DirectionProperty.StoneCount.Single;
            } else {
                property.stoneCount = DirectionProperty.StoneCount.Multi;
            }

            return property;
        }
        
        private DirectionProperty.Category DirectCategoryFree()
        {
			return DirectionProperty.Category.Level1;
		}

        /// <summary>
        /// Level1 is not among the lots, so a charged draw never gets the free look. The three
        /// rates from DirectLevelRates become each lot's value, and the Item of the lot returned by
        /// LotteryService.Draw becomes the category.
        /// </summary>
        private DirectionProperty.Category DirectCategoryCharge(GachaDrawResult result)
        {
            Configuration.GachaDrawDirectionRate rate = DirectLevelRates(result);

            List < LotteryService.Lot<DirectionProperty.Category> > lots = new List< LotteryService.Lot<DirectionProperty.Category> >();

            LotteryService.Lot<DirectionProperty.Category> level2 = new LotteryService.Lot<DirectionProperty.Category>(DirectionProperty.Category.Level2, rate.level2);
            lots.Add(level2);

            LotteryService.Lot<DirectionProperty.Category> level3 = new LotteryService.Lot<DirectionProperty.Category>(DirectionProperty.Category.Level3, rate.level3);
            lots.Add(level3);

            LotteryService.Lot<DirectionProperty.Category> level4 = new LotteryService.Lot<DirectionProperty.Category>(DirectionProperty.Category.Level4, rate.level4);
            lots.Add(level4);

            return this.lotteryService.Draw(lots).Item;
        }

        private Configuration.GachaDrawDirectionRate DirectLevelRates(GachaDrawResult result)
        {
            // The new-rare-5 check comes first, so a result matching it uses caseNewRare5 even if
            // it would also match the rare-5 check. caseOther covers every remaining result.
            Configuration.GachaDrawDirectionSetting setting = configuration.gachaDirectionSetting.draw;
            
            if(result.ContainsNewRare5()){
                return setting.caseNewRare5;
            }

            if(result.ContainsRare5()){
                return setting.caseRare5;
            }

            return setting.caseOther;
        }
    }
}
