/*
 * Fades a backdrop panel in and out using the BasicTweenPlayer on its own GameObject, tracking the
 * intended visibility in a flag. The flag changes the moment Show or Hide is called, while
 * SetDisplay switches visibility at once without a tween.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    /// <summary>
    /// グレーパネルコントローラ.
    /// </summary>
    public class GrayPanelController : SelririxMonoBehaviour
    {
        /// <summary>表示フラグ.</summary>
        private bool display;

        /// <summary>トゥイーンプレイヤー.</summary>
        private BasicTweenPlayer player;

        /// <summary>
        /// 初期化.
        /// </summary>
        private void Awake()
        {
            // The player must sit on this same GameObject. Awake runs before any Show or Hide call
            // that uses it.
            player = GetComponent<BasicTweenPlayer>();
        }

        /// <summary>
        /// 開始.
        /// </summary>
        private void Start()
        {}

        /// <summary>
        /// 更新.
        /// </summary>
        private void Update()
        {}
    
        /// <summary>
        /// 表示切り替え.
        /// </summary>
        public void Toggle()
        {
            // Chooses by the flag, not by whether the object is active.
            if (display)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }
    
        /// <summary>
        /// 非表示.
        /// </summary>
        public void Hide()
        {
            // The object is activated so the fade-out can play, and it is deactivated only when
            // the tween completes. display is cleared at once, so IsDisplay reports false during
            // the fade.
            gameObject.SetActive(true);
            player.StopCurrent();
            player.Play("FadeOut", () => { gameObject.SetActive(false); });
            display = false;
        }
    
        /// <summary>
        /// 表示.
        /// </summary>
        public void Show()
        {
            // The running tween is stopped first, so a pending fade-out cannot deactivate the
            // panel after this fade-in starts.
            gameObject.SetActive(true);
            player.StopCurrent();
            player.Play("FadeIn", ()=>{});
            display = true;
        }

        /// <summary>
        /// 表示状態のチェック.
        /// </summary>
        /// <returns>表示状態なら true.</returns>
        public bool IsDisplay()
        {
            return display;
        }

        /// <summary>
        /// 表示する.
        /// </summary>
        /// <param name="display">表示するかどうか.</param>
        public void SetDisplay(bool display)
        {
            this.display = display;
            gameObject.SetActive(display);
        }
    }
}
