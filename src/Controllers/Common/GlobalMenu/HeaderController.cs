// Rewritten from its callers: the global menu's header (user data), shown or hidden with the layout.
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    /// <summary>
    /// ヘッダー（魔王情報）コントローラ.
    /// </summary>
    public class HeaderController : SelririxMonoBehaviour
    {
        /// <summary>トゥイーンプレイヤー.</summary>
        public BasicTweenPlayer player;

        /// <summary>魔王情報表示.</summary>
        public HeaderUserDataDisplayController userDataDisplayController;

        /// <summary>表示フラグ.</summary>
        private bool display;

        /// <summary>
        /// 表示切り替え（イン／アウト演出つき）.
        /// </summary>
        public void Toggle()
        {
            display = !display;
            player.StopCurrent();
            if (display)
            {
                Activate();
                player.Play("In", () => { });
            }
            else
            {
                player.Play("Out", () => { gameObject.SetActive(false); });
            }
        }

        /// <summary>
        /// 表示する（演出なし）.
        /// </summary>
        /// <param name="display">表示するかどうか.</param>
        public void SetDisplay(bool display)
        {
            this.display = display;
            if (display)
            {
                Activate();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 非アクティブから戻す時に魔王情報の更新を始め直す（非アクティブでコルーチンが止まるため）.
        /// </summary>
        private void Activate()
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                userDataDisplayController.StartDisplay();
            }
        }
    }
}
