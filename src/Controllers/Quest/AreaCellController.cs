/*
 * Shows one quest area as a tappable cell with its name, a new icon while no quest in the area has
 * been played, a lock icon, an optional quest-point discount label and a countdown to the area's
 * next change. SetArea stores the area and calls Renewal, which reloads the user's key and unlock
 * records from the DAOs, sets every indicator, starts the fade loops and ends with
 * UpdateRemainTime. UpdateRemainTime can also be called alone to refresh the countdown. When the
 * countdown's span runs out it hides the whole cell, except when a temporary unlock expires: then
 * the cell stays visible with the lock icon. Taps are forwarded to onTap subscribers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Controllers.Quest
{
    [RequireComponent(typeof(Button))]
    public class AreaCellController : SelririxMonoBehaviour
    {
		/// <summary>
		/// Length in seconds of each phase of the fade loops; QuestCellController reuses it, so
		/// both cell kinds alternate with the same phase length.
		/// </summary>
		public const float animationSeconds = 2.2f;
        public Text nameText;
        public Image newIconImage;
        public Image keyIconImage;
        public Image discountBackgroundImage;
        public Text discountText;
        public GameObject timeObject;
        public Text timeText;
        public Image timeUnitDayImage;
        public Image timeUnitHourImage;
        public Image timeUnitMinuteImage;
        public GameObject defaultInfo;
        public GameObject inrushInfo;
        public Text inrushAreaNameText;
        public Text inrushConditionNameText;

		/// <summary>
		/// These DAOs are created in Awake, so Renewal and the lock checks must not run before
		/// Awake.
		/// </summary>
		private PlayedQuestDao playedQuestDao;
		private UserUnlockAreaDao userUnlockAreaDao;
        private UserAreaKeyDao userAreaKeyDao;

        //Delegate
        private Action<AreaCellController> onTapHandler = e => { };

        //Event
        public event Action<AreaCellController> onTap
        {
            // The handler starts as an empty lambda and subscribers are combined onto it, so OnTap
            // can invoke it without a null check.
            add { onTapHandler += value; }
            remove { onTapHandler -= value; }
        }

        //Field
        public Area area { get; private set; }
        /// <summary>
        /// Empty when the area needs no key or the user has no record of it; it is read as of the
        /// last Renewal.
        /// </summary>
        public Option<UserAreaKey> userAreaKey { get; private set; }
		/// <summary>
		/// Reloaded only by Renewal, so IsLocked and UpdateRemainTime see the unlock state as of
		/// the last Renewal.
		/// </summary>
		public List<UserUnlockArea> userUnlockAreas { get; private set; }

        #region Unity Methods
        void Awake()
        {
			playedQuestDao = new PlayedQuestDao();
			userUnlockAreaDao = new UserUnlockAreaDao();
            userAreaKeyDao = new UserAreaKeyDao();
        }
        #endregion

        public void OnTap()
        {
            onTapHandler(this);
        }

        /// <summary>
        /// Must be called before Renewal, IsLocked or UpdateRemainTime, which all read area.
        /// </summary>
        public void SetArea(Area area)
        {
            this.area = area;

            Renewal();
        }

        public void Renewal()
        {
			userAreaKey = area.AreaKey.FlatMap(k => userAreaKeyDao.SelectByKeyId(k.id));
			userUnlockAreas = userUnlockAreaDao.SelectByAreaId(area.id);

			nameText.text = area.name;

            inrushAreaNameText.text = area.name;
            inrushConditionNameText.text = area.QuestInrushCondition.Map(c => c.name).GetOrElse(string.Empty);
            // Exactly one of the two info blocks is active, chosen by whether the area has an
            // inrush condition.
            defaultInfo.SetActive(!area.QuestInrushCondition.IsDefined());
            inrushInfo.SetActive(area.QuestInrushCondition.IsDefined());

			newIconImage.enabled = !playedQuestDao.IsPlayedByAreaId(area.id);
			keyIconImage.enabled = IsLocked();
            discountText.enabled = false;

			// The discount check uses the time stored in MemoryStorageManager, while the lock and
			// countdown checks use DateTime.Now.
			var now = MemoryStorageManager.Instance.Load<DateTime>(MemoryStorageManager.StorageKey.NowForAreaQuestPointOverride).Get();
			var level = UserDataManager.Instance.CurrentUser.currentLevel.level;
			var overriddenQuestPointRate = area.FindOverriddenQuestPointRate(level, now);

			if (overriddenQuestPointRate.IsDefined()) {
				discountText.enabled = true;
				discountBackgroundImage.enabled = true;
				discountText.text = GetOverriddenQuestPointRateText(overriddenQuestPointRate.Get());
            } else {
				discountText.enabled = false;
            }

            // The final enabled states are passed, so fade loops start only for indicators
            // actually shown.
            StartSwitchFadeAnimation(discountText.enabled, newIconImage.enabled, keyIconImage.enabled);

            UpdateRemainTime();
		}

        /// <summary>
        /// Runs only when the discount shows together with the new icon or the lock icon; a
        /// discount shown alone stays at full alpha. The discount is snapped to alpha 0, then its
        /// loop and the icon loops start with opposite alphas: for 2.2 seconds the icons show and
        /// the discount is hidden, for the next 2.2 seconds they swap, a 4.4-second cycle.
        /// </summary>
        private void StartSwitchFadeAnimation(bool discountTextIsEnabled, bool newIconImageIsEnabled, bool keyIconImageIsEnabled)
        {
            if (discountTextIsEnabled)
            {
                if (newIconImageIsEnabled || keyIconImageIsEnabled)
                {
                    discountText.CrossFadeAlpha(0, 0, true);
                    discountBackgroundImage.CrossFadeAlpha(0, 0, true);
                    StartCoroutine(DiscountTextFadeAnimation(0, 1, animationSeconds));

                    if (newIconImageIsEnabled)
                    {
                        StartCoroutine(NewIconImageFadeAnimation(1, 0, animationSeconds));
                    }

                    if (keyIconImageIsEnabled)
                    {
                        StartCoroutine(KeyIconImageFadeAnimation(1, 0, animationSeconds));
                    }
                }
            }
        }

        /// <summary>
        /// Loops forever: fade to startAlpha over 1 second, wait interval seconds, fade to
        /// endAlpha, wait again. Unity stops the coroutine when the GameObject is deactivated or
        /// destroyed.
        /// </summary>
        private IEnumerator DiscountTextFadeAnimation(float startAlpha, float endAlpha, float interval)
        {
            while (true)
            {
                discountText.CrossFadeAlpha(startAlpha, 1, true);
                discountBackgroundImage.CrossFadeAlpha(startAlpha, 1, true);
                yield return new WaitForSeconds(interval);

                discountText.CrossFadeAlpha(endAlpha, 1, true);
                discountBackgroundImage.CrossFadeAlpha(endAlpha, 1, true);
                yield return new WaitForSeconds(interval);
            }
        }

        private IEnumerator NewIconImageFadeAnimation(float startAlpha, float endAlpha, float interval)
        {
            while (true)
            {
                newIconImage.CrossFadeAlpha(startAlpha, 1, true);
                yield return new WaitForSeconds(interval);

                newIconImage.CrossFadeAlpha(endAlpha, 1, true);
                yield return new WaitForSeconds(interval);
            }
        }

        private IEnumerator KeyIconImageFadeAnimation(float startAlpha, float endAlpha, float interval)
        {
            while (true)
            {
                keyIconImage.CrossFadeAlpha(startAlpha, 1, true);
                yield return new WaitForSeconds(interval);

                keyIconImage.CrossFadeAlpha(endAlpha, 1, true);
                yield return new WaitForSeconds(interval);
            }
        }

        /// <summary>
        /// Locked only when the area needs a key and nothing opens it: today being one of its
        /// weekdays, a permanent unlock, or an unlock expiry still in the future.
        /// </summary>
        public bool IsLocked()
        {
            if (!area.NeedsAreaKey()) {
				return false;
			}

            if (area.DaysOfWeek.NonEmpty() && area.IsInDaysOfWeek(DateTime.Now)) {
                return false;
            }

            // A permanent unlock counts here, as does an unlock expiry time still in the
            // future.
            if (IsUnlockedPermanently()) {
                return false;
            }

            return !UnlockExpiryTime().IsDefined();
        }

		/// <summary>
		/// Two-line label with the absolute percentage. Below 100 it keeps a space before OFF, and
		/// from 100 up it drops it. A percentage of -30 gives 30 and the spaced form.
		/// </summary>
		private string GetOverriddenQuestPointRateText(Rate overriddenQuestPointRate)
		{
            var percentage = Math.Abs(overriddenQuestPointRate.ToPercentage());
            if (percentage < 100)
            {
                return "消費魔力\n{0}% OFF".Formats(percentage);
            }
            else 
            {
                return "消費魔力\n{0}%OFF".Formats(percentage);
            }
		}

        private bool IsUnlockedPermanently()
        {
			return userUnlockAreas.Exists(userUnlockArea => userUnlockArea.permanentUnlock);
        }

        /// <summary>
        /// Returns the first expiry in list order that is later than DateTime.Now. It returns None
        /// when there are no records or every expiry has passed.
        /// </summary>
        private Option<DateTime> UnlockExpiryTime()
        {
			var unlockExpiryTimes = userUnlockAreas.Map(un => un.ExpiryTime());

            if (unlockExpiryTimes.Count == 0) {
				return new None<DateTime>();
			}

			return unlockExpiryTimes.FindOption(t => t > DateTime.Now);
        }

        public bool HasKey()
        {
            return userAreaKey.IsDefined();
        }

        public int KeyCount()
        {
            return userAreaKey.Map(k => StructUtil.Wrap(k.count)).GetOrElse(0);
        }

        public Option<long> KeyId()
        {
            return area.AreaKey.Map(l => StructUtil.Wrap(l.id));
        }

        public Option<string> KeyName()
        {
            return area.AreaKey.Map(l => l.name);
        }

        /// <summary>
        /// Picks the deadline to count down to, in this order: the temporary unlock's expiry
        /// (skipped if a permanent unlock exists), the end of the current open range, the end of
        /// the open weekdays run, then the close time. Returns true when the chosen span has run
        /// out.
        /// </summary>
        public bool UpdateRemainTime()
        {
            var now = DateTime.Now;

            if (!IsUnlockedPermanently()) {
                var unlockExpiryTime = UnlockExpiryTime();
                if (unlockExpiryTime.IsDefined())
                {
                    var diffTime = unlockExpiryTime.Get() - now;
                    var isChangedForLocked = UpdateRemainTime(diffTime);
                    // The inner update has just hidden the cell. The cell is shown again with the
                    // lock icon, because the area is now locked rather than gone.
                    if (isChangedForLocked) {
                        gameObject.SetActive(true);
                        keyIconImage.enabled = true;
                    }
                    return isChangedForLocked;
                }
            }

            var openRange = area.CurrentOpenRange(now);
            if (openRange.IsDefined()) {
                return UpdateRemainTimeForOpenRange(now, openRange.GetOrException());
            }

            var daysOfWeek = area.DaysOfWeek;
            if (daysOfWeek.NonEmpty() && area.IsInDaysOfWeek(now)) {
                return UpdateRemainTimeForDaysOfWeek(now, daysOfWeek);
            }

            return UpdateRemainTimeForCloseTime(now);
		}

        /// <summary>
        /// Counts consecutive days from today, up to 7, that fall on a listed weekday, and counts
        /// down to midnight starting the first day that does not. With Saturday and Sunday listed
        /// at Saturday 15:00, count is 2 and the span to Monday 00:00 is 1 day 9 hours, shown as 1
        /// day.
        /// </summary>
        private bool UpdateRemainTimeForDaysOfWeek(DateTime now, List<DayOfWeek> daysOfWeek)
        {
            var count = 0;
            for (int i = 0; i < 7; i++) {
                if (!DateUtil.IsInDaysOfWeek(daysOfWeek, now.AddDays(i))) {
                    break;
                }
                count++;
			}

            var diffTime = now.AddDays(count).Date - now;

			return UpdateRemainTime(diffTime);
		}

        private bool UpdateRemainTimeForOpenRange(DateTime now, OpenRange openRange)
        {
            var diffTime = openRange.GetRange().NextEndTime(now) - now;

            return UpdateRemainTime(diffTime);
        }

        private bool UpdateRemainTimeForCloseTime(DateTime now)
        {
            var diffTime = area.CloseTime - now;

            return UpdateRemainTime(diffTime);
        }

        /// <summary>
        /// Shows the largest nonzero unit: 1 day 5 hours shows 1 with the day icon, 3 hours 20
        /// minutes shows 3 with the hour icon, and 40 seconds shows 1 with the minute icon. Returns
        /// true only when days, hours, minutes and seconds are all zero, after hiding the countdown
        /// and the whole cell.
        /// </summary>
        private bool UpdateRemainTime(TimeSpan diffTime)
        {
            if (diffTime.Days != 0) {
                // 99日以上あればアイコンと残り時間を非表示
                if (diffTime.Days >= 99)
                {
                    timeObject.SetActive(false);
                    return false;
                }

                timeObject.SetActive(true);
                timeText.text = string.Format("{0}", diffTime.Days);
                timeUnitDayImage.enabled = true;
                timeUnitHourImage.enabled = false;
                timeUnitMinuteImage.enabled = false;
                return false;
            }
            else if (diffTime.Hours != 0)
            {
                timeObject.SetActive(true);
                timeText.text = string.Format("{0}", diffTime.Hours);
                timeUnitDayImage.enabled = false;
                timeUnitHourImage.enabled = true;
                timeUnitMinuteImage.enabled = false;
                return false;
            }
            else
            {
                if (diffTime.Minutes != 0)
                {
                    timeObject.SetActive(true);
                    timeText.text = string.Format("{0}", diffTime.Minutes);
                }
                else if (diffTime.Seconds != 0)
                {
                    timeObject.SetActive(true);
                    // A span under one minute is rounded up to 1 minute rather than shown as 0.
                    timeText.text = string.Format("{0}", 1);
                }
                else
                {
					timeObject.SetActive(false);
					gameObject.SetActive(false);
					return true;
				}

                timeUnitDayImage.enabled = false;
                timeUnitHourImage.enabled = false;
                timeUnitMinuteImage.enabled = true;
                return false;
            }
        }

        public Button GetTapButton()
        {
            return GetComponent<Button>();
        }
    
    }
}
