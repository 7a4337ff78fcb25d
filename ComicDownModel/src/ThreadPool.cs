/*
 * A keyed job scheduler made of a fixed set of JobRunner objects, each created with the same
 * thread limit. Add sends a job to the runner already serving its key, else to a runner with no
 * key, else queues it in a waiting queue for that key. GetNextJobQueue hands out and removes one
 * whole waiting queue at a time. Stop and StopAll discard waiting queues and stop the matching
 * runners.
 */
using System;
using System.Collections.Generic;

namespace ComicDown.Model
{
    public class ThreadPool
    {
        #region Inner Class
        /// <summary>
        /// Key used for jobs added without an explicit key, so all such jobs share one queue.
        /// </summary>
        internal const string DefaultKey = "DefaultKey";

        #endregion

        #region Param field/properties

        protected Dictionary<object, Queue<Job>> _waitingList;
        protected List<JobRunner> _jobRunnerList;
        protected int _runnerLimit;

        /// <summary>
        /// Counts keys that have a waiting queue, not individual jobs; for example, ten jobs
        /// waiting under one key give 1.
        /// </summary>
        public int WaitingCount
        {
            get
            {
                return _waitingList.Count;
            }
        }
        /// <summary>
        /// Sum of each runner's RunningCount, read without a lock.
        /// </summary>
        public int RunningCount
        {
            get
            {
                int i = 0;
                foreach (JobRunner jobRunner in _jobRunnerList)
                {

                    i += jobRunner.RunningCount;
                }
                return i;
            }
        }
        public int RunnerLimit
        {
            get
            {
                return _runnerLimit;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// 构造线程池,包含运行项数和总线程数
        /// </summary>
        /// <param name="runnerLimit"></param>
        /// <param name="threadLimit"></param>
        public ThreadPool(int runnerLimit, int threadLimit)
        {
            _runnerLimit = runnerLimit;

            _waitingList = new Dictionary<object, Queue<Job>>();
            _jobRunnerList = new List<JobRunner>(_runnerLimit);

            // Creates runnerLimit runners, each given threadLimit. For example, (1, 5) gives one
            // runner created with a limit of 5.
            for (int i = 0; i < RunnerLimit; i++)
            {
                JobRunner jr = new JobRunner(this, threadLimit);
                _jobRunnerList.Add(jr);
            }
        }

        #endregion

        #region Add
        public void Add(Action<object> work)
        {
            Add(DefaultKey, work);
        }

        public void Add(object key, Action<object> work)
        {
            Add(new Job(key, work));
        }
        /// <summary>
        /// 添加一个任务
        /// </summary>
        /// <param name="job"></param>
        public void Add(Job job)
        {
            // Prefers a runner whose Key equals the job's key, so jobs for one key go to that
            // runner. Otherwise it falls back to any runner whose Key is null.
            var jr = _jobRunnerList.Find(o => Equals(o.Key, job.Key)) ?? _jobRunnerList.Find(o => o.Key == null);

            if (jr == null)
            {
                // A key's queue is created on its first job, and jobs keep their insertion order
                // inside it.
                lock (_waitingList)
                {
                    if (!_waitingList.ContainsKey(job.Key))
                        _waitingList.Add(job.Key, new Queue<Job>());
                    _waitingList[job.Key].Enqueue(job);
                }
            }
            else
                jr.Add(job);
        }
        #endregion

        #region Stop
        /// <summary>
        /// 停止key对应的任务
        /// </summary>
        /// <param name="key"></param>
        public void Stop(object key)
        {
            // Waiting jobs for the key are dropped before any runner is stopped. Matching runners
            // are collected under the list lock and stopped outside it.
            lock (_waitingList)
            {
                _waitingList.Remove(key);
            }
            List<JobRunner> jrs = null;
            lock (_jobRunnerList)
            {
                jrs = _jobRunnerList.FindAll(o => Equals(o.Key, key));
            }
            foreach (JobRunner jobRunner in jrs)
            {
                jobRunner.Stop();
            }
        }

        /// <summary>
        /// 停止所有任务
        /// </summary>
        public void StopAll()
        {
            lock (_waitingList)
            {
                _waitingList.Clear();
            }
            lock (_jobRunnerList)
            {
                foreach (JobRunner item in _jobRunnerList)
                {
                    item.Stop();
                }
            }
        }
        #endregion

        #region GetNextJobQueue
        /// <summary>
        /// Returns the first queue in the dictionary's enumeration order and removes its key, so
        /// the whole queue is handed over at once. Returns null when nothing is waiting.
        /// </summary>
        internal Queue<Job> GetNextJobQueue()
        {
            Queue<Job> q = null;
            object key = null;

            lock (_waitingList)
            {
                foreach (KeyValuePair<object, Queue<Job>> kvp in _waitingList)
                {
                    q = kvp.Value;
                    key = kvp.Key;
                    break;
                }

                if (key != null)
                    _waitingList.Remove(key);
            }
            return q;
        }
        #endregion
    }
}
