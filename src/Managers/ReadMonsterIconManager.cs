/*
 * Gives callers a ThreadManager owned by this component. Requests are forwarded to it, and it is
 * started in Awake and stopped in OnDestroy.
 */
using UnityEngine;
using Selririx.Framework;
using System.Collections;
using System;

namespace Selririx.Moefan.Managers
{
    public class ReadMonsterIconManager : ApplicationSelririxMonoBehaviour<ReadMonsterIconManager>
    {        
        private ThreadManager threadManager;

        #region Unity メソッド

        private void Awake()
        {
            if (this.threadManager == null)
            {
                this.threadManager = new ThreadManager();
            }
            this.threadManager.Initialize();
        }

        private void OnDestroy()
        {
            if (threadManager != null)
            {
                threadManager.Finalize();
            }
      
        }
        #endregion

        #region コールバック系


        public void Reset()
        {
            if (this.threadManager != null)
            {
                this.threadManager.Reset();
            }
        }

        public void Request(Func<object> process, Action<object> onFinish)
        {
            // Passes this behaviour to the ThreadManager along with the work and its callback.
            this.threadManager.Request(this, process, onFinish);
        }

        public IEnumerator RequestCoroutine(Func<object> process, Action<object> onFinish)
        {
            // Steps the inner coroutine by hand and yields each value again, so callers can yield
            // this method from their own coroutine. The yielded instructions are run by whichever
            // MonoBehaviour runs the outer coroutine.
            IEnumerator ie = this.threadManager.RequestCoroutine(process, onFinish);
            while (ie.MoveNext())
            {
                yield return ie.Current;
            }
        }
        #endregion
    }
}
