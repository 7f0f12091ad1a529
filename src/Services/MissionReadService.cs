/*
 * Answers read and update questions for the mission screens from saved timestamps and flags. Read
 * and update times are stored through the mission config service, and a pending-update flag lives
 * in memory storage. The badge count and the menu-icon check read mission data from the mission
 * service.
 */
using Selririx.Moefan.Managers;
using System;
using UnityEngine;
using UniRx;
using UniLinq;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Services
{
    public class MissionReadService
    {
        private UserMissionConfigService userMissionConfigService;
        private MissionService missionService;

        public MissionReadService(UserMissionConfigService userMissionConfigService, MissionService missionService)
        {
            this.userMissionConfigService = userMissionConfigService;
            this.missionService = missionService;
        }

        public void SetAsNewerRead(DateTime time)
        {
            this.userMissionConfigService.SaveLastReadTime(time);
        }

        public void UpdateLastUpdatedTime(DateTime time)
        {
            this.userMissionConfigService.SaveLastUpdatedTime(time);
        }

        public bool IsDailyMissionUpdated()
        {
            var option = this.userMissionConfigService.LoadLastReadTimeOption();
            if (option.IsDefined())
            {
                var lastReadTime = option.Get();
                var nearestReadTime = GetLastNearestReadTime(lastReadTime);
                var now = DateTime.Now;
                // Daily missions count as updated once a full day has passed since the 15:00
                // boundary at or before the last read. They also count as updated when no read
                // time was ever saved.
                return nearestReadTime.AddDays(1) < now;
            }
            return true;
        }

        private DateTime GetLastNearestReadTime(DateTime time)
        {
            // For example, a read at 14:00 on the 5th maps to 15:00 on the 4th, so missions show
            // as updated after 15:00 on the 5th. A read at 16:00 on the 5th maps to 15:00 on the
            // 5th and waits until 15:00 on the 6th.
            var date =(time.Hour >= 15) ? time : time.AddDays(-1);
            return new DateTime(date.Year, date.Month, date.Day, 15, 0, 0);
        }

        public void ReserveUpdate()
        {
            MemoryStorageManager.Instance.Save(
                MemoryStorageManager.StorageKey.MissionUpdate,
                true);
        }

        public bool IsReserved()
        {
            var option = MemoryStorageManager.Instance.Load<bool>(
                MemoryStorageManager.StorageKey.MissionUpdate);
            return option.GetOrElse(false);
        }

        public void FinishUpdate()
        {
            // The flag is taken with PopLoad, and the returned value is discarded.
            var option = Moefan.Managers.MemoryStorageManager.Instance.PopLoad<bool>(
                Moefan.Managers.MemoryStorageManager.StorageKey.MissionUpdate);
        }

        public bool NeedsUpdate()
        {
            var option = userMissionConfigService.LoadLastUpdatedTimeOption();
            if (option.IsDefined())
            {
                Debug.Log(">>>>>> " + option.Get());
                var date = option.Get();
                var now = DateTime.Now;
                // An update is needed when the last update time differs from now in date or clock
                // hour, or when no update time is saved.
                if (date.Year != now.Year)
                {
                    return true;
                }
                else if (date.Month != now.Month)
                {
                    return true;
                }
                else if (date.Day != now.Day)
                {
                    return true;
                }
                else if (date.Hour != now.Hour)
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        public int GetBadgeCount()
        {
            var loops = missionService.LoadMissionSetLoops();

            // Counts the items that can receive a reward across every loop.
            return loops.Sum(loop => loop.missionSetItems
                   .Count(item => item.CanReceiveReward));
        }

        public bool CanShowGlobalMenuMissionIcon()
        {
            var missionVersion = this.userMissionConfigService.LoadLatestVersion();
            // A stored version of 0 or below means the mission system has not started, so the icon
            // is not shown.
            return this.missionService.IsMissionSystemAlreadyStartedVersion(missionVersion);
        }
    }
}
