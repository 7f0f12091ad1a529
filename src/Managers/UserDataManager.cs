/*
 * Keeps the current user cached from UserDao and recovers quest and date points over wall-clock
 * time. A coroutine started in Start checks every 0.5 seconds, compares the seconds elapsed since
 * each last-recovery timestamp with the user's remaining wait to the next point, and when it has
 * passed adds points, saves the user and restarts that timestamp. Renew saves a changed user,
 * resets both timestamps and reloads the cache under the same lock as the recovery step. The two
 * Option properties report countdowns from the same timestamps.
 */
using System;

using UnityEngine;

using Selririx.Framework;

using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Managers
{
    /// <summary>
    /// User data管理マネージャ.
    /// </summary>
    public class UserDataManager : ApplicationSelririxMonoBehaviour<UserDataManager>
    {
        private UserDao userDao;

        /// <summary>
        /// None until Awake loads from the DAO; CurrentUser then falls back to a fresh User, so
        /// UpdateTutorialStatus with no stored user saves a new User.
        /// </summary>
        private Option<User> tempUser = new None<User>();

        private static System.Object lockObject = new System.Object();

        /// <summary>
        /// Start of each point's current recovery wait, in local time; each is reset when its point
        /// recovers and both are reset by Renew.
        /// </summary>
        private DateTime lastRecoveredQuestPointTime, lastRecoveredDatePointTime;

        public User CurrentUser
        {
            get
            {
                return tempUser.GetOrElse(new User());
            }
        }

        public bool ExistCurrentUser
        {
            get
            {
                return tempUser.IsDefined();
            }
        }

        /// <summary>
        /// クエストポイント回復までの残り秒数.
        /// </summary>
        public Option<long> NextQuestPointRecoverySeconds
        {
            get
            {
                if (tempUser.IsDefined())
                {
                    var u = tempUser.Get();
                    // E.g. 300 seconds to the next point with 120 elapsed returns 180; at the
                    // level's max quest point or once the wait has run out it is None.
                    var seconds = u.NextQuestPointRecoverySeconds - TotalSeconds(this.lastRecoveredQuestPointTime);
                    if (u.questPoint < u.currentLevel.maxQuestPoint && seconds > 0) return new Some<long>(seconds);
                }
                return new None<long>();
            }
        }
        /// <summary>
        /// デートポイント回復までの残り秒数.
        /// </summary>
        public Option<long> NextDatePointRecoverySeconds
        {
            get
            {
                if (tempUser.IsDefined())
                {
                    var u = tempUser.Get();
                    var seconds = u.NextDatePointRecoverySeconds - TotalSeconds(this.lastRecoveredDatePointTime);
                    if (u.datePoint < GlobalSetting.DatePointMax && seconds > 0) return new Some<long>(seconds);
                }
                return new None<long>();
            }
        }

        // Use this for initialization
        private void Awake()
        {
            this.userDao = new UserDao();
            this.tempUser = userDao.Load();
            this.lastRecoveredQuestPointTime = DateTime.Now;
            this.lastRecoveredDatePointTime = DateTime.Now;
        }

        private void Start()
        {
            StartCoroutine(Recovery());
        }

        private System.Collections.IEnumerator Recovery()
        {
            while (true)
            {
                lock (lockObject)
                {
                    this.tempUser.Each(user =>
                    {
                        RecoverQuestPoint(user);
                        RecoverDatePoint(user);
                    });
                }

                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Elapsed whole seconds from time to now, with the fraction truncated by the cast.
        /// </summary>
        private long TotalSeconds(DateTime time)
        {
            var now = DateTime.Now;
            return (long)(now - time).TotalSeconds;
        }

        private void RecoverQuestPoint(User user)
        {
            var totalSeconds = user.NextQuestPointRecoverySeconds;
            var totalRecoveredSeconds = TotalSeconds(this.lastRecoveredQuestPointTime);
            // Strictly greater, so recovery fires only after the remaining wait has fully passed.
            if (totalRecoveredSeconds > totalSeconds)
            {
                // One point for the end of the wait plus one per full interval beyond it: with 100
                // seconds left, 300 per point and 750 elapsed, (750 - 100) / 300 = 2 by integer
                // division, plus 1 gives 3.
                int recoverPoint = (int)((totalRecoveredSeconds - totalSeconds) / user.oneQuestPointRecoverySeconds) + 1;
                int newQuestPoint = user.questPoint;
                // At or above the level's max the value is left as is; below it the gain is capped
                // at the max.
                if (user.questPoint < user.currentLevel.maxQuestPoint)
                {
                    newQuestPoint = Math.Min(user.questPoint + recoverPoint, user.currentLevel.maxQuestPoint);
                }
                user.questPoint = newQuestPoint;
                // The stored countdown is reduced by the elapsed time and floored at 0.
                user.questPointRecoverySeconds = Math.Max(user.questPointRecoverySeconds - totalRecoveredSeconds, 0);

                this.lastRecoveredQuestPointTime = DateTime.Now;
                userDao.Save(user);
                // DatePoinとは違って OneQuetePoinRecoverySeco はどんなことがあっても増えないので、currentQuetPointRecoverySeco も under 0 にならない
            }
        }

        private void RecoverDatePoint(User user)
        {
            var totalSeconds = user.NextDatePointRecoverySeconds;
            var totalRecoveredSeconds = TotalSeconds(this.lastRecoveredDatePointTime);
            if (totalRecoveredSeconds > totalSeconds)
            {
                int recoverPoint = (int)((totalRecoveredSeconds - totalSeconds) / user.oneDatePointRecoverySeconds) + 1;
                // Unlike quest points, the Min applies unconditionally, so a date point above
                // GlobalSetting.DatePointMax is brought down to it.
                user.datePoint = Math.Min(user.datePoint + recoverPoint, GlobalSetting.DatePointMax);
                user.datePointRecoverySeconds = Math.Max(user.datePointRecoverySeconds - totalRecoveredSeconds, 0);

                this.lastRecoveredDatePointTime = DateTime.Now;
                userDao.Save(user);
            }
        }

        /// <summary>
        /// ユーザー情報を更新します.
        /// </summary>
        /// <param name="user">User.</param>
        public void Renew(User user)
        {
            // Saving, resetting the timestamps and reloading happen under the lock the recovery
            // loop takes, and the reload makes the cache match what was stored.
            lock (lockObject)
            {
                userDao.Save(user);
                this.lastRecoveredQuestPointTime = DateTime.Now;
                this.lastRecoveredDatePointTime = DateTime.Now;
                this.tempUser = userDao.Load();
            }
        }

        /// <summary>
        /// チュートリアルステータスを更新します.
        /// </summary>
        /// <param name="tutorialStatus">Tutorial status.</param>
        public void UpdateTutorialStatus(User.TutorialStatus tutorialStatus)
        {
            var u = Instance.CurrentUser;
            u.tutorialStatus = tutorialStatus;
            this.Renew(u);
        }
    }
}
