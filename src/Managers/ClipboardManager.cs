/*
 * Copies text to the Android clipboard by calling the "copy" method of a Java plugin class through
 * AndroidJavaObject. Each SetClipBoard call creates a new plugin object and stores it in the
 * static field, replacing the previous one, and then makes the call.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Models;
using Selririx.Moefan.Services;
using JsonFx.Json;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils.Images;
using Selririx.Moefan.Views.UI;

namespace Selririx.Moefan.Managers
{
    /// <summary>
    /// AndroidネイティブプラグインJavaStaticクラスを扱うマネージャ
    /// </summary>
    public class ClipboardManager : SceneSelririxMonoBehaviour<ClipboardManager>
    {
        static AndroidJavaObject clipBoardManager;

        /// <summary>
        /// クリップボードへテキスト文字列をコピーする
        /// </summary>
        /// <param name="text">テキスト文字列</param>
        public void SetClipBoard (string text)
        {
            clipBoardManager = new AndroidJavaObject("lh.plugin.clipboard.ClipBoardPlugin");	//クリップボードプラグイン呼び出し
            clipBoardManager.Call("copy",text);	//クリップボードプラグインのCallメソッドを呼ぶ
        }
    }
}
