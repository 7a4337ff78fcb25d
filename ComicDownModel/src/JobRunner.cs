/*
 * Runs queued jobs on a bounded set of worker Thread objects. Add enqueues a job and, while fewer
 * than the limit are running, Run fills the running list up to the limit and starts each idle
 * worker. Each worker keeps dequeuing jobs until the waiting queue is empty or its key shows up in
 * the aborted list. When a worker ends it removes itself, and GetNewJobs either restarts workers
 * for leftover jobs or, once nothing runs or waits, pulls the next queue from the owning
 * ThreadPool. The waiting queue and the running list are each guarded by locking that collection.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace ComicDown.Model
{
    public class JobRunner
    {
        /// <summary>
        /// 下载线程消息传送处理
        /// </summary>
        protected ThreadPool _threadPool;
        /// <summary>
        /// 强行结束的线程ID列表
        /// </summary>
        protected List<object> _abortedList;
        /// <summary>
        /// local threadpool key
        /// </summary>
        protected object _key;

        /// <summary>
        /// 等待队列
        /// </summary>
        protected Queue<Job> _waitingList;
        /// <summary>
        /// 运行队列
        /// </summary>
        protected List<Thread> _runningList;

        /// <summary>
        /// 线程上限
        /// </summary>
        protected readonly int _threadLimit;

        #region 公开属性

        /// <summary>
        /// local threadpool key
        /// </summary>
        public object Key
        {
            get { return _key; }
        }

        /// <summary>
        /// 等待队列线程数量
        /// </summary>
        public int WaitingCount
        {
            get { return _waitingList.Count; }
        }

        /// <summary>
        /// 运行队列线程数量
        /// </summary>
        public int RunningCount
        {
            get { return _runningList.Count; }
        }

        /// <summary>
        /// 线程数量上限
        /// </summary>
        public int ThreadLimit
        {
            get
            {
                return _threadLimit;
            }
        }

        #endregion

        /// <summary>
        /// init
        /// </summary>
        /// <param name="threadPool"></param>
        /// <param name="limit"></param>
        public JobRunner(ThreadPool threadPool, int limit)
        {
            // The limit also sets the running list's initial capacity; with a limit of zero or
            // less no workers are created, so Add only queues jobs.
            _threadPool = threadPool;
            _threadLimit = limit;

            _waitingList = new Queue<Job>();
            _runningList = new List<Thread>(_threadLimit);
            _abortedList = new List<object>();
        }

        /// <summary>
        /// add a job
        /// </summary>
        /// <param name="job"></param>
        public void Add(Job job)
        {
            if (job == null) return;
            lock (_waitingList)
            {
                // The runner's Key follows the most recently added job; GetNewJobs and Stop set it
                // back to null.
                _key = job.Key;
                _waitingList.Enqueue(job);
            }

            // At the limit the job waits in the queue, where a running worker's loop will dequeue
            // it.
            if (RunningCount >= ThreadLimit) return;

            Run();
        }

        /// <summary>
        /// 开始运行
        /// </summary>
        protected void Run()
        {
            // One lock over counting, adding and starting, so two callers can't both add threads
            // up to the limit.
            lock (_runningList)
            {
                InitRunningList();
                foreach (Thread child_thread in _runningList)
                {
                    if (!child_thread.IsRunning)
                        child_thread.Run();
                }
            }
        }

        /// <summary>
        /// 初始化运行队列
        /// </summary>
        private void InitRunningList()
        {
            ThreadEvent thread_event = null;
            object thread_key = null;
            // One worker is created per free slot and keyed by its slot number, so with a limit of
            // 3 and one worker running, i takes 1 and 2 and two workers are added.
            for (int i = RunningCount; i < ThreadLimit; ++i)
            {
                thread_key = i;
                if (thread_event == null)
                    thread_event = new ThreadEvent(() =>
                    {
                        // WaitingCount is checked again under the queue lock before dequeuing,
                        // because another worker may take the last job between the two checks.
                        while (WaitingCount > 0)
                        {
                            lock (_abortedList)
                            {
                                // A key found in the aborted list is removed, and the worker exits
                                // without taking another job.
                                if (_abortedList.Contains(thread_key))
                                {
                                    _abortedList.Remove(thread_key);
                                    break;
                                }
                            }

                            Job current_job = null;
                            lock (_waitingList)
                                if (WaitingCount > 0)
                                    current_job = _waitingList.Dequeue();

                            if (current_job != null)
                                current_job.Run();
                        }
                    });

                Thread thread_object = new Thread(thread_event);
                thread_object.Key = thread_key;
                // On end the worker leaves the running list before GetNewJobs counts workers, so
                // when the last worker ends it sees zero running.
                thread_object.OnEnd += new ThreadEvent(() =>
                {
                    lock (_runningList)
                        _runningList.Remove(thread_object);
                    GetNewJobs();
                });

                lock (_runningList)
                    _runningList.Add(thread_object);
            }
        }

        /// <summary>
        /// 当运行队列与等待队列都清零时得到新线程
        /// </summary>
        protected void GetNewJobs()
        {
            // Only when nothing runs or waits is the key cleared and the next queue fetched; each
            // of its jobs goes through Add, which starts workers again, and a null queue leaves
            // the runner idle.
            if (RunningCount == 0 && WaitingCount == 0)
            {
                _key = null;
                Queue<Job> new_queue = _threadPool.GetNextJobQueue();
                if (new_queue == null) return;
                foreach (Job job in new_queue)
                    Add(job);
            }
            // A job added while the threads were ending found them all still counted as running.
            else if (WaitingCount > 0 && RunningCount < ThreadLimit)
            {
                Run();
            }
        }

        /// <summary>
        /// 停止该队列
        /// </summary>
        public void Stop()
        {
            // Queued jobs are dropped first, so stopping workers find nothing left to take; the
            // running list and the key are cleared afterwards.
            lock (_waitingList)
                _waitingList.Clear();
            lock (_runningList)
            {
                foreach (Thread thread in _runningList)
                    thread.Stop();
                _runningList.Clear();
                _key = null;
            }
        }
    }
}
