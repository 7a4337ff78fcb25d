/*
 * Wraps a System.Threading.Thread to run one delegate on a background thread. The optional OnStart
 * and OnEnd events run on that same thread before and after the delegate. The wrapper also offers
 * Stop and exposes the thread's state.
 */
using System.Threading;
using System;

namespace ComicDown.Model
{
    /// <summary>
    /// 多线程事件
    /// </summary>
    public class Thread
    {
        /// <summary>
        /// 新线程
        /// </summary>
        public static void Run(ThreadEvent stuff)
        {
            (new Thread(stuff)).Run();
        }

        /// <summary>
        /// 外部附加事件
        /// </summary>
        public event ThreadEvent OnStart;

        /// <summary>
        /// 外部附加事件
        /// </summary>
        public event ThreadEvent OnEnd;
        /// <summary>
        /// 标识符
        /// </summary>
        public object Key { get; set; }
        ThreadEvent _stuff { get; set; }
        System.Threading.Thread _thread { get; set; }
        public Thread(ThreadEvent stuff)
        {
            this._stuff = stuff;
        }

        /// <summary>
        /// 执行线程
        /// </summary>
        public void Run()
        {
            // OnStart, the delegate and OnEnd run one after another on the new thread; if the
            // delegate throws, OnEnd does not run.
            _thread = new System.Threading.Thread(obj =>
            {
                if (OnStart != null)
                {
                    OnStart();
                }
                if (_stuff != null)
                {
                    _stuff();
                }
                if (OnEnd != null)
                {
                    OnEnd();
                }
            });
            // A background thread does not keep the process alive once the foreground threads end.
            _thread.IsBackground = true;
            _thread.Start();
        }

        /// <summary>
        /// 停止线程
        /// </summary>
        public void Stop()
        {
            // Before Run there is no thread, so Stop does nothing.
            if (_thread != null)
            {
                try
                {
                    _thread.Abort();
                }
                catch (ThreadStateException)
                {
                    // Aborting a suspended thread raises ThreadStateException; resuming it lets
                    // the thread continue.
                    _thread.Resume();
                }
            }
        }


        /// <summary>
        /// 线程状态
        /// </summary>
        public ThreadState State
        {
            get
            {
                if (_thread != null)
                {
                    return _thread.ThreadState;
                }
                // Reported before Run has created a thread.
                return System.Threading.ThreadState.Unstarted;
            }
        }
        /// <summary>
        /// 是否运行中
        /// </summary>
        public bool IsRunning
        {
            get
            {
                if (_thread != null)
                {
                    var state = _thread.ThreadState;
                    // ThreadState is a flag set, so only the three ending flags are masked. For
                    // Background|WaitSleepJoin (4|32) the mask 8|16|256 gives 0, so the result is
                    // true. For Background|Stopped (20) it gives 16, so the result is false.
                    return (state & (ThreadState.Unstarted | ThreadState.Stopped | ThreadState.Aborted)) == 0;
                }
                return false;
            }
        }
    }
}
