/*
 * An exception that carries only a message string, handed to the base Exception.
 */
using System;

namespace ComicDown.Model.Exceptions {
    public class DownException : Exception {
        public DownException(string msg) : base(msg) { }
    }
}
