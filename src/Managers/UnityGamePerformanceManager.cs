/*
 * Initializes Unity crash reporting once per instance: Awake calls InitializeCrashReporting with
 * empty version and user id, and after that the flag makes any further call, even with real
 * values, return at once.
 */
using UnityEngine;
using UnityEngine.CrashLog;
using Selririx.Framework;

namespace Selririx.Moefan.Managers
{
    public class UnityGamePerformanceManager : ApplicationSelririxMonoBehaviour<UnityGamePerformanceManager>
    {
        private bool isInitializedCrashReporting = false;

        private readonly string projectId = "YOUR_CRASH_REPORTING_PROJECT_ID";

        public void Awake()
        {
            InitializeCrashReporting();
        }

        public void InitializeCrashReporting(string version = "", string userId = "")
        {
            if (isInitializedCrashReporting)
            {
                return;
            }
            CrashReporting.Init(projectId, version, userId);
            isInitializedCrashReporting = true;
        }
    }
}
