/*
 * Shows one quest as a cell with its name, new and cleared icons, its quest-point cost after any
 * area override, an alternating discount label and mission check marks. SetQuest fills the display
 * from the quest and its area. Awake must run first, because it creates the DAOs and hides all
 * mission images. Tap, press and press-exit are forwarded to subscribers, and the isPressing flag
 * keeps a tap from firing during or right after a long press.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Quest
{
    using Quest = Selririx.Moefan.Models.Entities.Quest;
    public class QuestCellController : SelririxMonoBehaviour
    {
        //Object
        public Text nameText;
        public Image newIconImage;
        public Image clearIconImage;
        public Text questPointLabel;
        public Text questPointText;
        public Text discountText;
        public GameObject missionObject;
        public List<GameObject> missionImageObjects;
        public List<Image> missionCheckImages;

		private PlayedQuestDao playedQuestDao;
		private ClearedQuestDao clearedQuestDao;

        //Delegate

        private Action<QuestCellController> onTapHandler = e => { };
        private Action<QuestCellController> onPressHandler = e => { };
        private Action<QuestCellController> onPressExitHandler = e => { };
        /// <summary>
        /// Set by OnPress and cleared at the end of the frame after OnPressExit; while it is set,
        /// OnTap and repeated OnPress calls are ignored.
        /// </summary>
        private bool isPressing;

        //Event
        public event Action<QuestCellController> onTap
        {
            add { onTapHandler += value; }
            remove { onTapHandler -= value; }
        }
        public event Action<QuestCellController> onPress
        {
            add { onPressHandler += value; }
            remove { onPressHandler -= value; }
        }
        public event Action<QuestCellController> onPressExit
        {
            add { onPressExitHandler += value; }
            remove { onPressExitHandler -= value; }
        }
        //Field
        public Quest quest { get; private set; }

        //Unity Methods
        void Awake()
        {
            isPressing = false;

			playedQuestDao = new PlayedQuestDao();
			clearedQuestDao = new ClearedQuestDao();

            InitializeDisplay();
        }

        private void InitializeDisplay()
        {
            foreach (var missionImageObject in missionImageObjects)
            {
                missionImageObject.SetActive(false);
            }
        }

        public void OnTap()
        {
            if (isPressing) {
                return;
			}

            onTapHandler(this);
        }

        public void OnPress()
        {
            if (isPressing) {
                return;
			}

            isPressing = true;

            onPressHandler(this);
        }

        public void OnPressExit()
        {
            // A press exit without a preceding press does nothing.
            if (!isPressing) {
				return;
			}

            onPressExitHandler(this);
            // The flag is cleared only at the end of the frame, so a tap reported in the same
            // frame as the release is still dropped.
            StartCoroutine(SetPressingLazily(false));
        }

        IEnumerator SetPressingLazily(bool isPressing) {
            yield return new WaitForEndOfFrame();
            this.isPressing = isPressing;
        }

        public void SetQuest(Quest quest, Area area)
        {
            this.quest = quest;

            nameText.text = quest.name;
			newIconImage.enabled = !playedQuestDao.IsPlayedByQuestId(quest.id);
			clearIconImage.enabled = clearedQuestDao.IsClearedByQuestId(quest.id);


			// As in the area cell, the override check uses the time stored in MemoryStorageManager
			// rather than DateTime.Now.
			var now = MemoryStorageManager.Instance.Load<DateTime>(MemoryStorageManager.StorageKey.NowForAreaQuestPointOverride).Get();
			var level = UserDataManager.Instance.CurrentUser.currentLevel.level;
			// The cost is what the area computes for the user's level at that time, so it can
			// differ from quest.questPoint.
			questPointText.text = "{0}".Formats(area.GetOverriddenQuestPoint(level, quest.questPoint, now));

			var overriddenQuestPointRate = area.FindOverriddenQuestPointRate(level, now);
			// With an override, the cost and its label turn yellow and alternate with the discount
			// text.
			if (overriddenQuestPointRate.IsDefined()) {
				discountText.text = GetOverriddenQuestPointRateText(overriddenQuestPointRate.Get());
				discountText.color = Color.yellow;
				questPointText.color = Color.yellow;
				questPointLabel.color = Color.yellow;
                StartSwitchFadeAnimation();
			}

            // missionImageObjects and missionCheckImages need at least as many entries as
            // quest.missions, or the indexing throws. Entries past the mission count stay hidden,
            // as InitializeDisplay left them.
            for (int i = 0; i < quest.missions.Count; i++)
            {
                missionImageObjects[i].SetActive(true);
                if (quest.missions[i].isCompleted)
                {
                    missionCheckImages[i].enabled = true;
                }
                else
                {
                    missionCheckImages[i].enabled = false;
                }
            }
        }

       /// <summary>
       /// The discount is snapped to alpha 0 and fades in while the quest point fades out. They
       /// swap every AreaCellController.animationSeconds, 2.2 seconds.
       /// </summary>
       private void StartSwitchFadeAnimation()
        {
            float interval = AreaCellController.animationSeconds;
           
            discountText.CrossFadeAlpha(0, 0, true);
            discountText.CrossFadeAlpha(0, 0, true);
            StartCoroutine(DiscountTextFadeAnimation(0, 1, interval));
            StartCoroutine(QuestPointFadeAnimation(1, 0, interval));
        }

        private IEnumerator DiscountTextFadeAnimation(float startAlpha, float endAlpha, float interval)
        {
            while (true)
            {
                discountText.CrossFadeAlpha(startAlpha, 1, true);
                yield return new WaitForSeconds(interval);

                discountText.CrossFadeAlpha(endAlpha, 1, true);
                yield return new WaitForSeconds(interval);
            }
        }

        /// <summary>
        /// The label and the value fade together, so the cost reads as one unit.
        /// </summary>
        private IEnumerator QuestPointFadeAnimation(float startAlpha, float endAlpha, float interval)
        {
            while (true)
            {
                questPointLabel.CrossFadeAlpha(startAlpha, 1, true);
                questPointText.CrossFadeAlpha(startAlpha, 1, true);
                yield return new WaitForSeconds(interval);

                questPointLabel.CrossFadeAlpha(endAlpha, 1, true);
                questPointText.CrossFadeAlpha(endAlpha, 1, true);
                yield return new WaitForSeconds(interval);
            }
        }

		/// <summary>
		/// Single-line form of the area cell's label: the absolute percentage, with a space after
		/// the prefix below 100 and none from 100 up.
		/// </summary>
		private string GetOverriddenQuestPointRateText(Rate overriddenQuestPointRate)
		{
            var percentage = Math.Abs(overriddenQuestPointRate.ToPercentage());
            if (percentage < 100)
            {
                return "消費魔力 {0}% OFF".Formats(percentage);
            }
            else
            {
                return "消費魔力{0}% OFF".Formats(percentage);
            }
		}

        public Button GetTapButton()
        {
            return GetComponent<Button>();
        }
    }
}
