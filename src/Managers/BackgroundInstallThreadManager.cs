/*
 * Unity component that owns one ThreadManager for background work, initializing it on Awake and
 * finalizing it on OnDestroy. Requests are forwarded to it, with this component passed as the
 * owner.
 */
using Selririx.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Selririx.Moefan.Managers
{
    public class BackgroundInstallThreadManager : ApplicationSelririxMonoBehaviour<BackgroundInstallThreadManager>
    {
        ThreadManager threadManager;

        void Awake() {
            if (threadManager == null) {
                threadManager = new ThreadManager();
            }
            threadManager.Initialize();
        }

        void OnDestroy() {
            if (threadManager != null) {
                threadManager.Finalize();
            }
        }

        public void Reset() {
            if (threadManager != null) {
                threadManager.Reset();
            }
        }

        /// <summary>
        /// Relies on Awake having run, since threadManager is created there.
        /// </summary>
        public void Request(Func<System.Object> process, Action<System.Object> onFinish) {
            threadManager.Request(this, process, onFinish);
        }

        /// <summary>
        /// Re-yields each step of the inner enumerator so that a caller can run it with
        /// StartCoroutine or nest it in its own coroutine.
        /// </summary>
        public IEnumerator RequestCoroutine(Func<System.Object> process, Action<System.Object> onFinish) {
            var requestEnumerator = threadManager.RequestCoroutine(process, onFinish);
            while (requestEnumerator.MoveNext()) {
                yield return requestEnumerator.Current;
            }
        }
    }
}
