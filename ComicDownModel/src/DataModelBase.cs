/*
 * Base for model objects that fill their own data on demand. GetData checks IsFilled and either
 * runs the callback at once or queues FillData on the subclass's pool under its ThreadKey.
 * Overridable hooks run around each step.
 */
using HtmlAgilityPack;
using System.Threading;
using ComicDown.Model.Exceptions;

namespace ComicDown.Model {
    /// <summary>
    /// Model数据抽象基类
    /// </summary>
    public abstract class DataModelBase {

        #region Data
        /// <summary>
        /// 数据是否已经填充
        /// </summary>
        public abstract bool IsFilled { get; }

        /// <summary>
        /// 数据填充
        /// </summary>
        protected abstract void FillData();
        #endregion

        #region Data-Thread
        /// <summary>
        /// 父类对应的线程池，用于下载时使用该线程池
        /// </summary>
        protected abstract ThreadPool ThreadPool { get; }

        /// <summary>
        /// 当前对象在ThreadPool中的key
        /// </summary>
        protected abstract object ThreadKey { get; }

        /// <summary>
        /// 下载数据
        /// </summary>
        public virtual void GetData(GetDataDelegate callback) {
            // BeforeFillData always runs on the calling thread, even when no fill follows, and
            // AfterFillData runs in both branches.
            BeforeFillData();
            if (IsFilled) {
                AfterFillData();
                if(callback != null)
                    callback(this);
                AfterGetData();
            } else {
                // If FillData throws inside this job, the callback and AfterGetData are skipped.
                ThreadPool.Add(ThreadKey, (object o) => {
                    FillData();
                    AfterFillData();
                    if (callback != null)
                        callback(this);
                    AfterGetData();
                });
            }
        }

        protected virtual void BeforeFillData() { }

        protected virtual void AfterFillData() { }
        protected virtual void AfterGetData() { }
        #endregion
    }

}
