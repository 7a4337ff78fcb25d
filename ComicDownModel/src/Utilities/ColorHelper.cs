using System.Drawing;

namespace Utilities
{
    public static class ColorHelper
    {
        /// <summary>
        /// "#RRGGBB", also for system colours.
        /// </summary>
        public static string ToHtmlColor(Color color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }
    }
}
