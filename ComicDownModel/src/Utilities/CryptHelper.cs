using System;
using System.Text;

namespace Utilities
{
    /// <summary>
    /// The encoding of the program's exchange with its service and of its local error files:
    /// UTF-8, each byte XORed with the key in turn, then Base64. Decode(Encode(s)) == s.
    /// </summary>
    public static class CryptHelper
    {
        static readonly byte[] Key = Encoding.ASCII.GetBytes("ComicDown");

        public static string Encode(string text)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text)));
        }

        public static string Decode(string text)
        {
            return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text)));
        }

        static byte[] Xor(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
                data[i] ^= Key[i % Key.Length];
            return data;
        }
    }
}
