/*
 * Runs the optional after-tutorial resource download in the background while the tutorial plays.
 * Awake builds a ResourceDownloadService over account, result, backup-account and plan DAOs.
 * CheckBackgroundDownload reads the player's stored choice from MemoryStorageManager and then
 * continues, starts the download, or asks first. StartDownload looks up the plan, and
 * ProcessDownload hands the service callbacks that drive the global menu's progress bar, record
 * completion, or stop and send the player to the title scene on errors.
 * isBackgroundDownloadStarted is shared by these paths to avoid a second start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.UI.PopupWindow;

namespace Selririx.Moefan.Managers
{
    public class TutorialBackgroundResourceDownloadManager : ApplicationSelririxMonoBehaviour<TutorialBackgroundResourceDownloadManager>
    {
        private ResourceDownloadService afterResourceDownloadService;
        /// <summary>
        /// True from the end of ProcessDownload until success or StopDownload; the check paths read
        /// it through IsBackgroundDownloadStarted.
        /// </summary>
        private bool isBackgroundDownloadStarted;

        public void Awake()
        {
            var accountDao = new AccountDao();
            var finishResultDao = new DateFinishResultDao();
            var backupAccountDao = new BackupAccountDao();
            var planDao = new AfterTutorialResourcePlanDao();
            afterResourceDownloadService = new ResourceDownloadService(planDao, accountDao, finishResultDao, backupAccountDao, true);
            isBackgroundDownloadStarted = false;
        }

        public bool IsBackgroundDownloadStarted()
        {
            return isBackgroundDownloadStarted;
        }

        public void StartDownload()
        {
            var plan = this.afterResourceDownloadService.FindPlan();
            // With no stored plan nothing is started, the progress bar stays hidden and the flag
            // stays false.
            if (plan.IsDefined())
            {
                ProcessDownload(plan.Get());
            }
        }

        public void StopDownload(Action onResourceDownloadAborted)
        {
            // The flag is cleared at once, not in the abort callback; the callback accepts a null
            // action and hides the progress bar afterwards.
            this.isBackgroundDownloadStarted = false;
            this.afterResourceDownloadService.AbortProcessDownload(
                this,
                () =>
                {
                    if (onResourceDownloadAborted != null)
                    {
                        onResourceDownloadAborted();
                    }
                    // 進捗バーを非表示
                    GlobalMenuManager.Instance.GetBackgroundResourceDownloadProgressController().HideProgress();
                }
            );
        }

        private void ProcessDownload(ResourceDownloadPlan plan)
        {
            var sssErrorMessage = "バックグラウンドダウンロード中のエラーです。";
            // One message, the fixed background-download text plus the generic request-error text
            // on a new line, is shared by both error popups.
            var errorMessage = "{0}\n{1}".Formats(sssErrorMessage, TextManager.GetTextByRequestError(RequestError.Error));
            // 処理に成功した場合
            Action onSuccess = () =>
            {
                // Recording the plan's latestVersion marks it finished in the service before the
                // flag is cleared, the bar hidden and the title music stopped.
                this.afterResourceDownloadService.MarkFinish(plan.latestVersion);
                this.isBackgroundDownloadStarted = false;

                // 進捗バーを非表示
                GlobalMenuManager.Instance.GetBackgroundResourceDownloadProgressController().HideProgress();

                // タイトルの曲を停止
                AudioManager.Stop(true);
            };
            // ダウンロードバイト数変更時の処理
            Action<ResourceDownloadPlan, ResourceDownloadTask> onChangeResourceDownloadProgress = (p, t) =>
            {
                var progressController = GlobalMenuManager.Instance.GetBackgroundResourceDownloadProgressController();
                progressController.UpdateProgress(p, t);
            };
            // 通信エラー時の処理
            Action onRequestError = () =>
            {
                // A request error stops the download, which clears the flag and hides the bar, but
                // keeps the stored plan; OK on the alert dismisses it and loads the title scene.
                StopDownload(null);

                var window = GlobalMenuManager.Instance.OpenPopupWindow();
                window.Initialize("通信エラー", errorMessage, PopupWindowStyle.Alert);
                window.AddAction(new PopupWindowAction(PopupWindowActionType.OK,
                    (controller, contentChild) =>
                    {
                        window.Dismiss();
                        GoTitle();
                    }
                ));
                window.Show(true);
            };
            // 通信エラー時の処理
            Action onResourceDownloadError = () =>
            {
                StopDownload(null);

                // Unlike a request error, a resource download error also deletes the plan after
                // stopping.
                this.afterResourceDownloadService.DeletePlan();

                var window = GlobalMenuManager.Instance.OpenPopupWindow();
                window.Initialize("通信エラー", errorMessage, PopupWindowStyle.Alert);
                window.AddAction(new PopupWindowAction(PopupWindowActionType.OK,
                    (controller, contentChild) =>
                    {
                        window.Dismiss();
                        GoTitle();
                    }
                ));
                window.Show(true);
            };

            // The progress controller gets the plan before the service starts; the flag is set
            // only after the service call returns, and the bar is shown last.
            GlobalMenuManager.Instance.GetBackgroundResourceDownloadProgressController().Initialize(plan);
            this.afterResourceDownloadService.ProcessDownload(onSuccess, onChangeResourceDownloadProgress, onRequestError, onResourceDownloadError, plan, this);
            this.isBackgroundDownloadStarted = true;

            GlobalMenuManager.Instance.GetBackgroundResourceDownloadProgressController().ShowProgress();
        }

        private void GoTitle()
        {
            SceneManager.Instance.Load(SceneNames.Title);
        }

        /// <summary>
        /// Every branch ends by calling onSuccess, in the prompt case only after the player
        /// answers. A stored no skips the download; a stored yes starts it if the plan is valid and
        /// none is running; with no stored choice the prompt appears under the same conditions,
        /// otherwise onSuccess runs at once.
        /// </summary>
        public void CheckBackgroundDownload(Action onSuccess)
        {
            // The plan is fetched once here for the validity checks; StartDownload looks it up
            // again.
            Option<ResourceDownloadPlan> plan = this.afterResourceDownloadService.FindPlan();
            this.SwitchBackgroundDownloadMode(
                () =>
                {
                    onSuccess();
                },
                () =>
                {
                    if (this.ValidPlan(plan) && !this.IsBackgroundDownloadStarted())
                    {
                        this.StartDownload();
                    }
                    onSuccess();
                },
                () =>
                {
                    if (this.ValidPlan(plan) && !this.IsBackgroundDownloadStarted())
                    {
                        // The prompt asks whether to download during the tutorial, noting it
                        // otherwise starts afterwards; either answer is saved so later checks skip
                        // the prompt, and only yes starts the download.
                        GlobalMenuManager.Instance.OpenConfirmPopupWindow("確認",
                            "チュートリアル中にバックグラウンドで\nリソースのダウンロードを行いますか？\n\n行わない場合チュートリアル終了後に\nリソースのダウンロードが開始されます。",
                            () =>
                            {
                                this.SaveBackgroundDownloadMode(true);
                                this.StartDownload();
                                onSuccess();
                            },
                            () =>
                            {
                                this.SaveBackgroundDownloadMode(false);
                                onSuccess();
                            },
                            false);
                    }
                    else
                    {
                        onSuccess();
                    }
                });
        }

        private bool ValidPlan(Option<ResourceDownloadPlan> plan)
        {
            return ResourceDownloadManager.Instance.ValidPlan(plan);
        }

        private void SaveBackgroundDownloadMode(bool useBackgroundDownload)
        {
            MemoryStorageManager.Instance.Save<bool>(MemoryStorageManager.StorageKey.TutorialBackgroundDownload, useBackgroundDownload);
        }

        public void ResetBackgroundDownloadMode()
        {
            // Pops the stored choice and discards it, so SwitchBackgroundDownloadMode can take the
            // not-confirmed branch again.
            MemoryStorageManager.Instance.PopLoad<bool>(MemoryStorageManager.StorageKey.TutorialBackgroundDownload);
        }

        /// <summary>
        /// Three-way dispatch on the stored bool: false runs the first action, true the second, and
        /// no value the third.
        /// </summary>
        private void SwitchBackgroundDownloadMode(Action unusedBackgroundDownload, Action usedBackgroundDownload, Action notConfirmedBackgroundDownload)
        {
            var useBackgroundDownload = MemoryStorageManager.Instance.Load<bool>(MemoryStorageManager.StorageKey.TutorialBackgroundDownload);
            if (useBackgroundDownload.IsDefined() && !useBackgroundDownload.Get())
            {
                unusedBackgroundDownload();
            }
            else if (useBackgroundDownload.IsDefined() && useBackgroundDownload.Get())
            {
                usedBackgroundDownload();
            }
            else
            {
                notConfirmedBackgroundDownload();
            }
        }

        public bool IsValidPlan()
        {
            // Checks only that a plan exists, not ResourceDownloadManager's ValidPlan used by the
            // check paths.
            return afterResourceDownloadService.ExistsPlan();
        }
    }
}
