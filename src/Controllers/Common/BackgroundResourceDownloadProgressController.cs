/*
 * Shows a background resource download as a slider plus a status label, hidden until ShowProgress
 * is called. Initialize sets the slider's range from the plan's total weight and its current
 * completed weight. UpdateProgress then moves the slider and picks the label from the current
 * task's kind, so Initialize should run first for maxValue to be meaningful.
 */
using UnityEngine.UI;

using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Common
{
    public class BackgroundResourceDownloadProgressController : SelririxMonoBehaviour
    {
        public Slider slider;

        public Text progressText;

        public BackgroundResourceDownloadProgressController() : base()
        {
        }

        public void Awake()
        {
            // Starts hidden, so nothing is shown until ShowProgress is called.
            gameObject.SetActive(false);
        }

        public void ShowProgress()
        {
            gameObject.SetActive(true);
        }

        public void HideProgress()
        {
            gameObject.SetActive(false);
        }

        public void Initialize(ResourceDownloadPlan plan)
        {
            // The slider works in weight units rather than percent; for example, totalWeight 200
            // and completedWeight 50 show the bar one quarter full.
            slider.maxValue = plan.totalWeight;
            slider.value = plan.completedWeight;
        }

        public void UpdateProgress(ResourceDownloadPlan plan, ResourceDownloadTask task)
        {
            slider.value = plan.completedWeight;
            // Only the Download and Install kinds change the label; any other kind leaves the
            // previous text as it was.
            switch (task.kind)
            {
                case ResourceDownloadTask.Kind.Download:
                    progressText.text = "ダウンロード中";
                    break;
                case ResourceDownloadTask.Kind.Install:
                    progressText.text = "インストール中";
                    break;
            }
        }
    } // class BackgroundResourceDownloadProgressController
} // namespace Selririx.Moefan.Controllers.Common
