/*
 * Runs the loading screen. It picks a random tip and a random monster from the loaded
 * configuration, fills in the monster's picture, stars, stats, skill icons and element colour,
 * then starts the asynchronous scene load. Start calls Initialize before StartLoad, after Awake
 * has created the ConfigurationDao they use. A coroutine advances progress from 0 to 1 over
 * LOADING_TIME seconds. The delegate handed to LoadAsync copies progress into the slider and
 * returns the complete flag, which becomes true only after that coroutine ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Tip = Selririx.Moefan.Models.Entities.Configuration.Tip;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Load
{
    public class LoadStageController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Seconds the progress bar takes to fill. At 60 frames per second each frame adds about
        /// 0.0167 / 2 ≈ 0.0083, so filling takes about 120 frames.
        /// </summary>
        private const float LOADING_TIME = 2f;

        public Slider slider;
        public Text tipsTitleText;
        public Text tipsDescriptionText;
        public Image monsterImage;
        public Text monsterNameText;
        public List<Image> rarityStars;
        public Color colorFire;
        public Color colorWater;
        public Color colorAir;
        public Color colorEarth;
        public Image backgroundImage;
        public Text levelText;
        public Text lifePointText;
        public Text attackPowerText;
        public Text curePowerText;
        public Text speedText;
        public Image skill1Image;
        public Image skill2Image;
        public Image skill3Image;
        public Image leaderSkillImage;

        private float progress = 0;

        /// <summary>
        /// Set by Load after the bar fills and a 0.1 second pause; the delegate given to LoadAsync
        /// returns it.
        /// </summary>
        private bool complete = false;

        private ConfigurationDao configurationDao;

        private List<Tip> tips;
        private List<Models.Entities.Monster> monsters;

        private void Awake()
        {
            configurationDao = new ConfigurationDao();
        }

        private void Start()
        {
            Initialize();

            StartLoad();
        }

        private void Initialize()
        {
            var configuration = configurationDao.LoadOrException();
            tips = configuration.loadingTips;
            monsters = configuration.loadingImageMonsters;

            var tip = ChoiceTip();
            tipsTitleText.text = tip.title;
            tipsDescriptionText.text = tip.description;

            var monster = ChoiceMonster();
            monsterImage.sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleImage(monster.GetBattleImageId());
            monsterNameText.text = monster.name;
            // All stars are hidden first, then the first rarity stars are shown, so rarity must
            // not exceed the number of entries in rarityStars.
            foreach (var rarityStar in rarityStars)
            {
                rarityStar.enabled = false;
            }
            for (var i = 0; i < monster.rarity; i++)
            {
                rarityStars[i].enabled = true;
            }
            // The parameter DAO is built on the same configuration DAO and supplies only the
            // monster's max level; the other stats come from the monster itself.
            var monsterParameterDao = new MonsterParameterDao(configurationDao);
            var monsterParameter = monsterParameterDao.FindBy(monster).Get();
            levelText.text = monsterParameter.GetMaxLevel().ToString();
            lifePointText.text = monster.maxLifePoint.ToString();
            attackPowerText.text = monster.maxAttackPower.ToString();
            curePowerText.text = monster.maxCurePower.ToString();
            speedText.text = monster.maxSpeed.ToString();
            SetSkillImage(skill1Image, monster.skill1);
            SetSkillImage(skill2Image, monster.skill2);
            SetSkillImage(skill3Image, monster.skill3);
            SetSkillImage(leaderSkillImage, monster.leaderSkill);
            backgroundImage.color = SelectBackgroundColor(monster.GetElement());
        }

        private void SetSkillImage(Image image, Models.Entities.Skill skill)
        {
            // A missing skill hides its slot instead of showing an icon.
            if (skill != null)
            {
                image.overrideSprite = SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadSkillIcon(skill, false);
            }
            else
            {
                image.enabled = false;
            }
        }

        private Tip ChoiceTip()
        {
            // UnityEngine's integer Random.Range excludes the upper bound, so the index lies in
            // 0..Count-1; the list must not be empty.
            var index = Random.Range(0, tips.Count);
            return tips[index];
        }

        private Models.Entities.Monster ChoiceMonster()
        {
            var index = Random.Range(0, monsters.Count);
            return monsters[index];
        }

        private Color SelectBackgroundColor(Element element)
        {
            switch (element)
            {
                case Element.Fire:
                    return colorFire;
                case Element.Air:
                    return colorAir;
                case Element.Water:
                    return colorWater;
                case Element.Earth:
                    return colorEarth;
                // Any element other than the four with a colour throws.
                default:
                    throw new InvalidEnumArgumentException("un supported element");
            }
        }

        private void StartLoad()
        {
            System.Func<float, bool> delegater = (value) =>
			{
				slider.value = progress;
				return complete;
			};
            // Collects garbage and unloads unused assets before the next scene starts loading.
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
			// When no next scene is set, the title scene is loaded directly and no progress
			// coroutine runs.
			if (ApplicationSelririxMonoBehaviour<SceneManager>.Instance.NextSceneName == null)
			{
				ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
				return;
			}
			// The stored name is cleared only when LoadAsync returns true; the progress coroutine
			// starts either way.
			if (ApplicationSelririxMonoBehaviour<SceneManager>.Instance.LoadAsync(ApplicationSelririxMonoBehaviour<SceneManager>.Instance.NextSceneName.Value, delegater))
			{
				ApplicationSelririxMonoBehaviour<SceneManager>.Instance.ClearNextSceneName();
			}
            StartCoroutine(Load());
        }

       
        IEnumerator Load()
        {
            while (progress < 1f)
            {
                // progress can pass 1 slightly on the last frame.
                progress += Time.deltaTime / LOADING_TIME; 
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(0.1f);
            complete = true;
            
        }
        
        void Update()
        {
            
        }
    }

}
