/*
 * Tracks whether the user has seen notices and whether newer notices exist. The daily read state
 * comes from a memory flag and from the notice status DAO's last read time. The newer-notice
 * status is cached in its own DAO. It is refreshed from the server only when the memory-stored
 * stamp of the last inquiry is missing or stale.
 */
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using System;
using UnityEngine;

namespace Selririx.Moefan.Services
{
    public class NoticeReadService
    {
        private NoticeStatusDao noticeStatusDao;
        private InquiredNewerNoticeDao inquiredNewerNoticeDao;

        /// <summary>
        /// Each instance creates its own DAOs.
        /// </summary>
        public NoticeReadService()
        {
            this.noticeStatusDao = new NoticeStatusDao();
            this.inquiredNewerNoticeDao = new InquiredNewerNoticeDao();
        }
        
        private void MarkInquiredNewerNotice()
        {
            MemoryStorageManager.Instance.Save(
                MemoryStorageManager.StorageKey.InquireNewerNoticeEnded,
                DateTime.Now);
        }

        private bool IsUpdated()
        {
            var option = MemoryStorageManager.Instance.Load<DateTime>(
                MemoryStorageManager.StorageKey.InquireNewerNoticeEnded);
            if (option.IsDefined())
            {
                var date = option.Get();
                var now = DateTime.Now;
                if (date.Year != now.Year)
                {
                    return false;
                }
                else if (date.Month != now.Month)
                {
                    return false;
                }
                else if (date.Day != now.Day)
                {
                    return false;
                }
                else if (date.Hour != now.Hour)
                {
                    return false;
                }
                else if ((now.Minute - date.Minute) >= 10)
                {
                    return false;
                }
                return true;
            }
            // No stamp, such as before the first inquiry, counts as stale.
            return false;
        }

        public void SetAsNewerRead()
        {

            var inquiredNewer = this.inquiredNewerNoticeDao.Load();
            if (inquiredNewer.IsDefined())
            {
                var model = inquiredNewer.Get();
                // The stored inquiry is marked read. Its last inquired time moves forward to the
                // notice read time when that is later, and never moves backward.
                model.Status = InquiredNewerNotice.InquiredStatus.AlreadyRead;

                var noticeStatus = noticeStatusDao.LoadOrNew();
                if (noticeStatus.lastReadAt > model.LastInquiredTime)
                {
                    model.LastInquiredTime = noticeStatus.lastReadAt;
                }

                inquiredNewerNoticeDao.Save(model);
            }
            else
            {
                // With no stored inquiry, a new record starts out read, with the notice read time
                // as its last inquired time.
                var noticeStatus = noticeStatusDao.LoadOrNew();
                var inquired = new InquiredNewerNotice();
                inquired.Status = InquiredNewerNotice.InquiredStatus.AlreadyRead;
                inquired.LastInquiredTime = noticeStatus.lastReadAt;
                this.inquiredNewerNoticeDao.Save(inquired);
            }
        }

        public void CheckNewerNotice(Action<InquiredNewerNotice.InquiredStatus> onCheck)
        {
            var inquired = this.inquiredNewerNoticeDao.Load();
            if (inquired.IsDefined() && (inquired.Get().Status == InquiredNewerNotice.InquiredStatus.Updated)) // If Updated
            {
                onCheck(InquiredNewerNotice.InquiredStatus.Updated);
            }
            else if (this.IsUpdated()) // If inquired within the last 10 min
            {
                if (inquired.IsDefined()) // Need to consider that app can be ended
                {
                    var model = inquired.Get();
                    onCheck(model.Status);
                }
                else
                {
                    onCheck(InquiredNewerNotice.InquiredStatus.Updated);
                }
            }
            else // If Hasn't checked for 10 mins.
            {
                // The server is asked with the stored last inquired time, or with an empty string
                // when nothing is stored.
                var lastTime = inquired.Map(m => m.lastInquiredTime).GetOrElse(string.Empty);
                this.InquiredNewerNotices(lastTime, () =>
                {
                    // The stamp and the reported status are set in the request's finish callback.
                    // If no record is stored after the request, Updated is reported.
                    MarkInquiredNewerNotice();
                    onCheck(this.inquiredNewerNoticeDao.Load().Map(m => m.Status).GetOrElse(InquiredNewerNotice.InquiredStatus.Updated));
                });
            }
        }

        private void InquiredNewerNotices(string lastInquiredTime, Action onFinish)
        {
            var api = new InquireNewerNoticesApiRequest(lastInquiredTime);
            api.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<InquiredNewerNotice>>(res =>
            {
                var data = res.GetApiResponse().Data;
                // The response entry replaces the stored inquiry, including its status.
                this.inquiredNewerNoticeDao.Save(data.entry);
            }, null, null, onFinish);
            api.Send();
        }

        public bool IsRead()
        {
            var option = MemoryStorageManager.Instance.Load<bool>(
                MemoryStorageManager.StorageKey.IsReadNotice);
            if (option.IsDefined() && option.Get())
            {
                return true;
            }
            else
            {
                var model = this.noticeStatusDao.LoadOrNew();
                var readTime = model.lastReadAt;
                var now = DateTime.Now;
                // Without the memory flag, a notice read time on today's calendar date counts as
                // read.
                return (
                    readTime.Year == now.Year) &&
                    (readTime.Month == now.Month) &&
                    (readTime.Day == now.Day);
            }
        }

        public void SetAsRead()
        {
            // Sets both the memory flag and the DAO's read time, so IsRead's date check also
            // passes for the rest of the day.
            MemoryStorageManager.Instance.Save(
                MemoryStorageManager.StorageKey.IsReadNotice,
                true);

            var model = this.noticeStatusDao.LoadOrNew();
            model.lastReadAt = DateTime.Now;
            this.noticeStatusDao.Save(model);
        }
    }
}
