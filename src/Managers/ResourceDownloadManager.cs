/*
 * Chooses between three resource download tracks and runs their version checks: a full track, a
 * track for before the tutorial and a track for after it. Awake builds one ResourceDownloadService
 * per track. Each service has its own plan DAO, but all three share the account, backup account
 * and date result DAOs. ResourceVersionCheck looks at the stored plans, the recorded resource
 * version and the tutorial state. It then either sends the caller to a scene or starts a version
 * check, and a resulting plan that has tasks is saved as the new plan for that track. Repair
 * rebuilds the full track and drops both tutorial plans.
 */
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using System;

namespace Selririx.Moefan.Managers
{
    /// <summary>
    /// 差分リソースダウンロードを管理します
    /// </summary>
    public class ResourceDownloadManager : SceneSelririxMonoBehaviour<ResourceDownloadManager>
    {
        private ResourceDownloadService resourceDownloadService;
        private ResourceDownloadService beforeResourceDownloadService;
        private ResourceDownloadService afterResourceDownloadService;

        private void Awake()
        {
            AccountDao accountDao = new AccountDao();
            BackupAccountDao backupAccountDao = new BackupAccountDao();
            DateFinishResultDao dateFinishResultDao = new DateFinishResultDao();

            ResourceDownloadPlanDao resourceDownloadPlanDao = new ResourceDownloadPlanDao();
            BeforeTutorialResourcePlanDao beforeResourceDownloadPlanDao = new BeforeTutorialResourcePlanDao();
            AfterTutorialResourcePlanDao afterResourceDownloadPlan = new AfterTutorialResourcePlanDao();

            this.resourceDownloadService = new ResourceDownloadService(resourceDownloadPlanDao, accountDao, dateFinishResultDao, backupAccountDao);
            this.beforeResourceDownloadService = new ResourceDownloadService(beforeResourceDownloadPlanDao, accountDao, dateFinishResultDao, backupAccountDao);
            this.afterResourceDownloadService = new ResourceDownloadService(afterResourceDownloadPlan, accountDao, dateFinishResultDao, backupAccountDao);
        }

        public ResourceDownloadService GetFullResourceDownloadService()
        {
            return this.resourceDownloadService;
        }

        public ResourceDownloadService GetBeforeResourceDownloadService()
        {
            return this.beforeResourceDownloadService;
        }

        public ResourceDownloadService GetAfterResourceDownloadService()
        {
            return this.afterResourceDownloadService;
        }

        /// <summary>
        /// Priority is the before-tutorial plan, then the after-tutorial plan, then the full
        /// service, which is returned even when it holds no plan.
        /// </summary>
        public ResourceDownloadService GetCurrenctResourceDownloadService()
        {
            if (this.beforeResourceDownloadService.ExistsPlan())
            {
                return this.beforeResourceDownloadService;
            }
            else if (this.afterResourceDownloadService.ExistsPlan())
            {
                return this.afterResourceDownloadService;
            }
            else
            {
                return this.resourceDownloadService;
            }
        }

        /// <summary>
        /// Decision order: a stored full plan wins. Otherwise a positive resource version from the
        /// full service means a full check. Otherwise the tutorial state chooses between the two
        /// partial tracks. Example: tutorial not finished, no full plan, version 0, a before plan
        /// and no after plan leads to the ResourceDownload scene.
        /// </summary>
        public void ResourceVersionCheck(Action<SceneNames> goToNextScene, Action<bool> versionCheckSuccessfull)
        {
            bool beforeTutorial = !UserDataManager.Instance.CurrentUser.IsFinishTutorial();
            Option<ResourceDownloadPlan> fullPlan = this.resourceDownloadService.FindPlan();
            Option<ResourceDownloadPlan> beforePlan = this.beforeResourceDownloadService.FindPlan();
            Option<ResourceDownloadPlan> afterPlan = this.afterResourceDownloadService.FindPlan();
            
            long resourceVersion = this.resourceDownloadService.GetResourceVersion();

            if (fullPlan.IsDefined())
            {
                goToNextScene(SceneNames.ResourceDownload);
            }
            else if (resourceVersion > 0)
            {
                this.CheckResourceVersion(versionCheckSuccessfull);
            }
            else if (beforeTutorial)
            {
                if (beforePlan.IsDefined() && !afterPlan.IsDefined())
                {
                    goToNextScene(SceneNames.ResourceDownload);
                }
                else if (!beforePlan.IsDefined() && afterPlan.IsDefined())
                {
                    // An after-tutorial plan alone does not hold back starting the game while the
                    // tutorial is unfinished.
                    goToNextScene(SceneNames.GameStart);
                }
                else
                {
                    // Having both partial plans stored, or neither, falls back to a fresh
                    // before-tutorial version check.
                    this.CheckBeforeTutorialResourceVersion(versionCheckSuccessfull);
                }
            }
            else
            {
                if (afterPlan.IsDefined())
                {
                    goToNextScene(SceneNames.ResourceDownload);
                }
                else
                {
                    // After the tutorial, with no after plan, the full track is checked.
                    this.CheckResourceVersion(versionCheckSuccessfull);
                }
            }
        }
        
        private void CheckResourceVersion(Action<bool> versionCheckSuccessful)
        {
            // バージョンチェックが完了後、プランが登録された際に chimera への登録を行います。
            Action<ResourceDownloadPlan> doSuccess = (ResourceDownloadPlan plan) =>
            {
                // A plan with zero tasks is not registered, and the callback gets false, meaning
                // there is nothing to download.
                bool existsPlan = plan.tasks.Count > 0;
                if (existsPlan) {
                    resourceDownloadService.RegisterNewPlan(plan);
                }
                versionCheckSuccessful(existsPlan);
            };
            this.resourceDownloadService.VersionCheck(doSuccess, this);
        }

        private void CheckBeforeTutorialResourceVersion(Action<bool> versionCheckSuccessful)
        {
            // バージョンチェックが完了後、プランが登録された際に chimera への登録を行います。
            Action<ResourceDownloadPlan> doSuccess = (ResourceDownloadPlan plan) =>
            {
                // Same rule as the full check, applied to the before-tutorial track.
                bool existsPlan = plan.tasks.Count > 0;
                if (existsPlan)
                {
                    this.beforeResourceDownloadService.RegisterNewPlan(plan);
                }
                versionCheckSuccessful(existsPlan);
            };
            this.beforeResourceDownloadService.VersionCheck(doSuccess, this);
        }

        /// <summary>
        /// Unlike the other checks, doSuccess gets no flag, so callers cannot tell from it whether
        /// a plan was registered.
        /// </summary>
        public void CheckAfterTutorialResourceVersion(Action doSuccess)
        {
            // バージョンチェックが完了後、プランが登録された際に chimera への登録を行います。
            Action<ResourceDownloadPlan> versionCheckSuccess = (ResourceDownloadPlan plan) =>
            {
                if (plan.tasks.Count > 0)
                {
                    this.afterResourceDownloadService.RegisterNewPlan(plan);
                }
                doSuccess();
            };
            this.afterResourceDownloadService.VersionCheck(versionCheckSuccess, this);
        }

        public void Repair(Action onSuccess)
        {
            // The tutorial plans are deleted and the background download mode is reset only after
            // the full repair reports success.
            this.resourceDownloadService.Repair(() =>
            {
                this.beforeResourceDownloadService.DeletePlan();
                this.afterResourceDownloadService.DeletePlan();
                TutorialBackgroundResourceDownloadManager.Instance.ResetBackgroundDownloadMode();
                onSuccess();
            });
        }

        public bool ValidPlan(Option<ResourceDownloadPlan> plan)
        {
            // A plan counts as valid only if it is present and holds at least one task.
            return plan.IsDefined() && plan.Get().tasks.Count > 0;
        }
    }
}
