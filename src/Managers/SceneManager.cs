/*
 * Wraps Unity's scene loading by SceneNames values, whose ToString text must match a scene name.
 * Load and LoadAdditive load at once. LoadWithProgress records a target scene and switches to the
 * Load scene. LoadAsync runs one asynchronous load at a time and lets a callback supplied by the
 * caller decide when the new scene may activate.
 */
using Selririx.Framework;
using UnityEngine;
using System;
using System.Collections;

namespace Selririx.Moefan.Managers
{
    public class SceneManager : ApplicationSelririxMonoBehaviour<SceneManager>
    {
        /// <summary>
        /// 新しいロードが開始され、終了を待たずに次のロードが開始されることを防ぐ
        /// </summary>
        private SceneNames? loadingSceneName;
        private object lockObject = new object();

        /// <summary>
        /// Kept until ClearNextSceneName is called; LoadWithProgress sets it before switching to
        /// the Load scene.
        /// </summary>
        private SceneNames? nextSceneName;
        public SceneNames? NextSceneName { get { return nextSceneName; } }

        public void Reload()
        {
            Application.LoadLevel(Application.loadedLevel);
        }

        /// <summary>
        /// 現在のシーンが指定したシーンか
        /// </summary>
        /// <param name="sceneName"></param>
        /// <returns></returns>
        public bool CurrentSceneIs(SceneNames sceneName)
        {
            return Application.loadedLevelName == sceneName.ToString();
        }

        /// <summary>
        /// シーンを読み込んで遷移します
        /// </summary>
        /// <param name="sceneName">読み込むシーン名</param>
        public void Load(SceneNames sceneName)
        {
            // Overlays opened in the scene close with it.
            GlobalMenuManager.Instance.AllCloseOverlay();
            Application.LoadLevel(sceneName.ToString());
        }

        public void LoadWithProgress(SceneNames sceneName)
        {
            this.nextSceneName = sceneName;
            this.Load(SceneNames.Load);
        }
        
        public void ClearNextSceneName()
        {
            this.nextSceneName = null;
        }

        /// <summary>
        /// 読み込まれたシーンのコンテンツを用いて現在のシーンのコンテンツを追加して、シーンの読み込むを行います
        /// </summary>
        /// <param name="sceneName">読み込むシーン名</param>
        public void LoadAdditive(SceneNames sceneName)
        {
            Application.LoadLevelAdditive(sceneName.ToString());
        }

        /// <summary>
        /// Returns false and starts nothing while another async load is in progress; the lock
        /// covers both checking and setting loadingSceneName.
        /// </summary>
        public bool LoadAsync(SceneNames sceneName, Func<float/*loading progress*/, bool/*loading complete?*/> loadingOperation)
        {
            lock (this.lockObject)
            {
                if (loadingSceneName != null)
                {
                    return false;
                }
                loadingSceneName = sceneName;

                AsyncOperation operation = Application.LoadLevelAsync(sceneName.ToString());
                StartCoroutine(this.Wait(operation, loadingOperation));

                return true;
            }
        }

        private IEnumerator Wait(AsyncOperation operation, Func<float, bool> loadingOperation)
        {
            // While activation is held back, Unity's progress stops at 0.9 until
            // allowSceneActivation becomes true.
            operation.allowSceneActivation = false;
            bool isOperationDone = false;
            while (true) {
                // The callback runs once per frame with the current progress, and it keeps being
                // called after it returns true until the operation reports isDone.
                isOperationDone = loadingOperation(operation.progress);
                if (isOperationDone) {
                    operation.allowSceneActivation = true;
                }
        		if (operation.isDone) {
        			break;
        		}
        		yield return new WaitForEndOfFrame();
        	}
        
            lock (lockObject)
            {
                // Cleared only after isDone, which lets the next LoadAsync through.
                loadingSceneName = null;
            }
        }
    }
}
