using System.Diagnostics;
using System.IO;

namespace Utilities
{
    public static class StreamHelper
    {
        public static void WriteInLimitSpeed(this Stream stream, int bytesPerSecond, byte[] data)
        {
            stream.WriteInLimitSpeed(bytesPerSecond, data, data.Length);
        }

        /// <summary>
        /// Writes in slices of a tenth of a second's worth, sleeping so that the rate stays at
        /// bytesPerSecond. A limit of 0 or less writes at once.
        /// </summary>
        public static void WriteInLimitSpeed(this Stream stream, int bytesPerSecond, byte[] data, int count)
        {
            if (bytesPerSecond <= 0)
            {
                stream.Write(data, 0, count);
                return;
            }
            int slice = System.Math.Max(1, bytesPerSecond / 10);
            var watch = Stopwatch.StartNew();
            for (int written = 0; written < count; )
            {
                int n = System.Math.Min(slice, count - written);
                stream.Write(data, written, n);
                written += n;
                long due = (long)written * 1000 / bytesPerSecond;
                if (due > watch.ElapsedMilliseconds)
                    System.Threading.Thread.Sleep((int)(due - watch.ElapsedMilliseconds));
            }
        }
    }
}
