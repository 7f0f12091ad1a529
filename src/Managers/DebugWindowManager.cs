/*
 * Once, in Start, loads the DebugWindow prefab through ResourceManager, instantiates it and
 * parents it under this manager's object. Passing false to SetParent keeps the prefab's local
 * transform values rather than its world position. The window is a child of this object, so it is
 * destroyed along with it.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Views.UI;
using Selririx.Moefan.Models;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Managers
{
    /// <summary>
    /// 【デバッグ用】常に存在するデバッグウィンドウ
    /// 必要に応じてオブジェクトを追加します
    /// </summary>
    public class DebugWindowManager : ApplicationSelririxMonoBehaviour<DebugWindowManager>
    {
        private GameObject _debugWindowObject;

        void Start()
        {
            var original = ApplicationSelririxMonoBehaviour<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/DebugWindow");
            _debugWindowObject = (GameObject)Instantiate(original);
            _debugWindowObject.transform.SetParent(this.gameObject.transform, false);
        }
    }
}
