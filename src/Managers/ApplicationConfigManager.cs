/*
 * Applies display settings: frame-rate methods turn vSync off so Application.targetFrameRate takes
 * effect, using either the rate from the current game config or a fixed 30. ApplyResolution scales
 * the screen down so its height does not exceed targetResolution.
 */
namespace Selririx.Moefan.Managers
{
    using UnityEngine;
    using Selririx.Framework;

    public class ApplicationConfigManager : SceneSelririxMonoBehaviour<ApplicationConfigManager>
    {
        private int targetResolution = 720; //NOTE:縦基準で計算させる(3DS比2倍)

        /// <summary>
        /// フレームレートを適用させる
        /// </summary>
        public void ApplyFrameRate()
        {
            // Unity ignores targetFrameRate while vSyncCount is non-zero, so it is cleared first
            // in both frame-rate methods.
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = GameConfigManager.Instance.CurrentGameConfig.GetFrameRate();
        }

        public void ApplyFrameRateDefault()
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 30;
        }

        public void ApplyResolution()
        {
            //3DSがデフォルトだが2倍以上でない場合にのみ適用する
            float rate = Mathf.Min((float)targetResolution / (float)Screen.height, 1.0f);
            // Example: a 1920x1080 screen gives rate 720/1080 ≈ 0.667 and becomes 1280x720 full
            // screen; a screen 720 pixels high or less keeps rate 1 and its size; the (int) casts
            // truncate.
            Screen.SetResolution((int)(Screen.width * rate), (int)(Screen.height * rate), true);
        }
    }
}
