using System.IO;
using System.Linq;

namespace Utilities
{
    public static class FileHelper
    {
        /// <summary>
        /// Drops the characters that Windows does not allow in a file name, such as "\/:*?"<>|".
        /// </summary>
        public static string ClearFileName(string name)
        {
            char[] invalid = Path.GetInvalidFileNameChars().Concat("\\/:*?\"<>|").ToArray();
            return new string(name.Where(c => !invalid.Contains(c) && !char.IsControl(c)).ToArray()).Trim();
        }
    }
}
