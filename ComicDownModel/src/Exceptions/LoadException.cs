using System;

namespace ComicDown.Model.Exceptions {
    /// <summary>
    /// Error raised when a page's data could not be read; it carries only a message.
    /// </summary>
    public class LoadException : Exception {
        public LoadException(string msg) : base(msg) { }
    }
}
