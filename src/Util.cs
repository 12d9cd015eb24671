using System;
using System.Diagnostics;

namespace Raumplaner2
{
    /// <summary>
    /// Colour conversions for the colour kept as an int in membernames, the time raster of the
    /// day view and opening web pages.
    /// </summary>
    public static class Util
    {
        public static int ConvertColorToInt(System.Drawing.Color color)
        {
            return color.ToArgb();
        }

        public static System.Windows.Media.Color ConvertIntToColor(int iColor)
        {
            System.Drawing.Color color = System.Drawing.Color.FromArgb(iColor);
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static System.Drawing.Color ConvertMediaToSystemColor(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        // The minute of a dropped booking on the 5-minute raster: 0 to 55, never 60.
        public static int RoundDownToFiveMinutes(int iMinute)
        {
            return iMinute / 5 * 5;
        }

        public static void StartWebPage(string sUrl)
        {
            Process.Start(new ProcessStartInfo(sUrl) { UseShellExecute = true });
        }
    }
}
