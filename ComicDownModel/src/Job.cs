/*
 * Pairs a key with a unit of work; Run hands the key to the work and does nothing when no work was
 * given.
 */
using System;

namespace ComicDown.Model {
    public class Job {
        private object _key;
        private Action<object> _work;

        public object Key {
            get { return _key; }
        }

        public Job(object key, Action<object> work) {
            this._key = key;
            this._work = work;
        }

        public void Run() {
            if(_work != null) {
                _work(this.Key);
            }
        }
    }
}
