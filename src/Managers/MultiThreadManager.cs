/*
 * Runs work items on a pool of eight background threads and hands each result back to the main
 * thread through a coroutine. Awake starts the threads and creates the shared job list and its
 * lock. Callers enqueue work through Request or RequestCoroutine. Each worker polls the list every
 * interval milliseconds and takes the oldest job; the job's callback clears a flag that the
 * coroutine checks once per frame before calling onFinish. OnDestroy lowers threadRunning so each
 * worker leaves its loop after its current sleep or job.
 */
using UnityEngine;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Managers
{
    public class MultiThreadManager : SceneSelririxMonoBehaviour<MultiThreadManager>
    {
        private const int threadSize = 8;
        private Thread[] threads;

        /// <summary>
        /// Shared FIFO queue: producers append under lockObject and workers remove index 0 under
        /// the same lock.
        /// </summary>
        private List<ThreadManager.ThreadJob> jobs;
        private object lockObject;
        private bool initialized;

        private bool threadRunning;
        /// <summary>
        /// Every worker sleeps this long before each check, so one thread starts at most one job
        /// per interval even when the queue is full.
        /// </summary>
        private int interval = 10; //スレッドを回すインターバル（ミリ秒単位）

        private void Awake()
        {
            Initialize();
        }

        private void OnDestroy()
        {
            Finalize();
        }

        public void Request(Func<object> process, Action<object> onFinish)
        {
            StartCoroutine(RequestCoroutine(process, onFinish));
        }

        /// <summary>
        /// The job's callback runs on a worker thread and only stores the result and clears wait.
        /// This coroutine polls wait once per frame, so onFinish always runs on the main thread.
        /// Exceptions thrown by onFinish are logged and not rethrown.
        /// </summary>
        public IEnumerator RequestCoroutine(Func<object> process, Action<object> onFinish)
        {
            bool wait = true;
            object result = null;
            this.Request(new ThreadManager.SimpleThreadJob(process, (job) =>
            {
                result = job.Result;
                wait = false;
            }));

            while (wait)
            {
                yield return new WaitForEndOfFrame();
            }

            try
            {
                onFinish.Invoke(result);
            }
            catch (Exception e)
            {
                Debug.LogError("ex type: "+ e.GetType().ToString() + " trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException until Initialize has run, for example if called before
        /// Awake.
        /// </summary>
        private void Request(ThreadManager.ThreadJob job)
        {
            //初期化されていなければ実行しない
            if (this.initialized == false)
            {
                throw new System.InvalidOperationException("can not request. initialized false.");
            }

            //何重にも呼び出した際の対策としてロックをかける
            lock (lockObject)
            {
                //スレッドで実行するジョブを登録
                this.jobs.Add(job);
            }
        }

        /// <summary>
        /// The step order works together with ThreadWork: threads start before lockObject and jobs
        /// exist, and workers skip their loop body until initialized is set at the end.
        /// </summary>
        private void Initialize()
        {
            //既に初期化されていれば実行しない
            if (this.initialized)
            {
                return;
            }

            //スレッドの作成
            InitializeThreads();

            //ロックオブジェクトの生成
            this.lockObject = new object();

            //ジョブキューを作成
            this.jobs = new List<ThreadManager.ThreadJob>();

            //初期化が完了したフラグを立てる
            this.initialized = true;
        }

        private void InitializeThreads()
        {
            //スレッドのオン／オフフラグをオンにする
            threadRunning = true;

            //サイズが8のスレッド配列を生成
            this.threads = new Thread[threadSize];

            //スレッドを起動
            for (int i = 0; i < threadSize; i++)
            {
                var thread = new Thread(ThreadWork);
                thread.Start();
                this.threads[i] = thread;
            }
        }

        /// <summary>
        /// Only lowers the flag; workers exit after their current step, and jobs still queued are
        /// not run.
        /// </summary>
        private void Finalize()
        {
            //スレッドフラグをオフにして停止させる
            this.threadRunning = false; 
        }

        /// <summary>
        /// スレッドで実行するメソッド
        /// </summary>
        private void ThreadWork()
        {
            while (threadRunning)
            {
                try
                {
                    //インターバル間隔で実行
                    System.Threading.Thread.Sleep(interval);

                    // Covers the window in which threads are already running but jobs and
                    // lockObject are not yet created.
                    if (initialized == false)
                        continue;

                    //ジョブがなければ待機
                    if (jobs.Count == 0)
                    {
                        continue;
                    }

                    ThreadManager.ThreadJob job;
                    //何重にも呼び出した際の対策としてロックをかける
                    lock (lockObject)
                    {
                        // Checked again under the lock because another worker may have taken the
                        // last job between the unlocked count check and entering the lock.
                        if (jobs.Count == 0)
                        {
                            continue;
                        }

                        //キューからジョブを一つ取り出す
                        job = this.jobs[0];
                        this.jobs.RemoveAt(0);

                        // A job already marked IsEnd is dropped here without being run and without
                        // its callback.
                        if (job.IsEnd)
                        {
                            job = null;
                            continue;
                        }
                    }
                    //スレッドでジョブを一つ実行

                    try
                    {
                        job.DoProcess();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("ex type: " + e.GetType().ToString() + " trace: " + e.StackTrace);
                        continue;
                    }
                    finally
                    {
                        // The finally block also runs when DoProcess throws, so IsEnd is still set
                        // and the callback still fires, and a waiting RequestCoroutine still
                        // reaches onFinish.
                        job.IsEnd = true;
                        if (job.Callback != null)
                        {
                            job.Callback(job);
                        }

                        lock (lockObject)
                        {
                            job = null;
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(" error : " + e.StackTrace);
                    continue;
                }
            }
        }
    }
}
