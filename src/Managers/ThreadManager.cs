/*
 * Runs work on one background thread that polls a shared job list and hands the results back to
 * Unity coroutines. Initialize must come before any Request, because it creates the lock object
 * and the list, and Request throws until it has run. The worker takes jobs first-in first-out,
 * runs DoProcess, marks each job ended and invokes its callback on the worker thread.
 * RequestCoroutine waits one frame at a time until that callback fires, then passes the result to
 * onFinish. Finalize clears threadRunning, so the loop stops after its current pass.
 */
using System.Threading;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Selririx.Framework;

namespace Selririx.Moefan.Managers{
	public class ThreadManager {
		public abstract class ThreadJob {
			private bool isEnd = false;

			public object Result {
				get;
				protected set;
			}
			public Action<ThreadJob> Callback {
				get;
                set;
			}
			public bool IsEnd {
				get {
					return this.isEnd;
				}
				set {
					this.isEnd = value;
				}
			}
			public abstract void DoProcess ();
		}

		public class SimpleThreadJob : ThreadJob {
			private Func<object> process;

			public SimpleThreadJob(
				Func<object> process,
				Action<ThreadJob> callback) {
				this.process = process;
				this.Callback = callback;
			}

			public override void DoProcess() {
				this.Result = this.process();
			}
		}

		private Thread thread;
		private List<ThreadJob> jobs;
		//排他処理オブジェクト
		private System.Object lockObject; 
		// utage (longtail)用 初期化完了、停止フラグ
		private bool initialized = false;
		private bool threadRunning = false;

		/// <summary>
		/// This is the number of milliseconds slept before each poll. Each pass takes at most one
		/// job, so a queue of five jobs needs at least about 50 ms to drain.
		/// </summary>
		private int interval = 10;

		public ThreadManager() {

		}

		#region Methods

		public void Request (
			SelririxMonoBehaviour selririxMonoBehaviour,
			Func<object> process,
			Action<object> onFinish) {
			selririxMonoBehaviour.StartCoroutine( RequestCoroutine(process, onFinish) );
		}

		public IEnumerator RequestCoroutine (
			Func<object> process,
			Action<object> onFinish) {

			// The callback captures both locals and sets them from the worker thread, and the loop
			// below checks wait once per frame.
			bool wait = true;
			object result = null;
			Request(new SimpleThreadJob(process, (j) => {
				result = j.Result;
				wait = false;
				}));

			while( wait ) {
				// ここでロックされた場合はThreadManager内でエラー
				yield return new WaitForEndOfFrame();
			}

			try {
				onFinish(result);
			}
			catch (Exception ex) {
				Debug.LogError("ex type: " + ex.GetType().ToString() + " trace: " + ex.StackTrace);
			}
		}

		private void Request (ThreadJob job) {
			if (!this.initialized) {
				throw new InvalidOperationException("can not request. initialized false.");
			}

			//排他処理
            lock (this.lockObject) {
				this.jobs.Add(job);
			}
		}

		public void Reset(){
			lock (this.lockObject) {
				// Pending jobs get their callback without being run. A coroutine waiting on one of
				// them therefore resumes with a null result.
				foreach( var job in jobs )
				{
					if( job.Callback != null ){ 
						job.Callback(job);
					}
				}
				this.jobs.Clear ();
			}
		}

		/*** スレッドの初期化処理.. */
		public void Initialize() {
			if (initialized == true) {
				return;
			}
			this.threadRunning = true;
			this.thread = new Thread(new ThreadStart(ThreadWork));
			this.thread.Start();
			this.lockObject = new System.Object();
			this.jobs = new List<ThreadJob>();
			this.initialized = true;
		}

		public void Finalize() {
			this.threadRunning = false;
        }
        #endregion

        #region ISelririxMonoBehaviour Members

        private void ThreadWork() {
			while (this.threadRunning) {
				try {
					Thread.Sleep(this.interval);

					if (!this.initialized) {
						continue;
					}
					if (this.jobs.Count == 0) {
						continue;
					}

					ThreadJob job = null;

					//排他処理
					lock (this.lockObject) {
						// The count is checked again under the lock because Reset may have emptied
						// the list after the unlocked check above.
						if( this.jobs.Count == 0 ) continue;
						job = this.jobs[0];
						this.jobs.RemoveAt(0);
						if ( job.IsEnd == true ) {
							job = null;
							continue;
						}
					}

					try {
						job.DoProcess();
					}
					catch (Exception ex) {
						Debug.LogError("ex type: " + ex.GetType().ToString() + " trace: " + ex.StackTrace);
					}
					finally {
						// This runs even if DoProcess threw, so the callback still fires and a
						// waiting coroutine is released with a null Result.
						job.IsEnd = true;

						if (job.Callback != null) {
							job.Callback(job);
						}

						//排他処理
						lock(this.lockObject) {
							job = null;
						}
					}
				}
				catch (Exception ex) {
					Debug.LogError(" error : " + ex.StackTrace);
				}
			}
		}


		#endregion
	}
}
