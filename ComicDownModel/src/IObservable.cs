using System;

namespace ComicDown.Model
{
    /// <summary>
    /// The constraint ties each observer's type argument to IObservable.
    /// </summary>
    public interface IObserver<T> where T : IObservable
    {
        void Update(T obj);
    }

    public interface IObservable
    {
        /// <summary>
        /// Observers register as IObserver&lt;IObservable&gt;, not by concrete type.
        /// </summary>
        void Attach(IObserver<IObservable> observer);
        void Detach(IObserver<IObservable> observer);

        void Notify();

    }


}
