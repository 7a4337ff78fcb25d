/*
 * Wraps a display name with a pinyin form so callers can search either one, and converts to and
 * from plain strings.
 */
using Utilities;
using System;

namespace ComicDown.Model
{
    public class NameValue
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string PinYinName { get; set; }

        /// <summary>
        /// Case-insensitive substring match: true if the lowercased argument occurs in either Name
        /// or PinYinName.
        /// </summary>
        public bool Contains(string dst)
        {
            dst = dst.ToLower();
            return
                Name.ToLower().Contains(dst) ||
                PinYinName.ToLower().Contains(dst);
        }

        public override string ToString()
        {
            return Name;
        }
        /// <summary>
        /// Uses string.CompareTo on the names, so ordering is culture-sensitive rather than
        /// ordinal.
        /// </summary>
        public int CompareTo(NameValue name)
        {
            return this.Name.CompareTo(name.Name);
        }
        public string Replace(string src, string dst)
        {
            return Name.Replace(src, dst);
        }
        /// <summary>
        /// A string converted this way leaves PinYinName unset.
        /// </summary>
        public static implicit operator NameValue(string name)
        {
            return new NameValue
            {
                Name = name
            };
        }
        public static implicit operator string(NameValue name)
        {
            return name.Name;
        }
    }
}
