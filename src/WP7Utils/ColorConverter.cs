/*
 * Adds a string extension that turns a "#AARRGGBB" colour string back into a Color.
 */
using System.Globalization;
using System.Windows.Media;

namespace WP7Utils
{
    public static class ColorConverter
    {
        /// <summary>
        /// Parses "#AARRGGBB", the form Color.ToString gives.
        /// </summary>
        public static Color ToColor(this string color)
        {
            uint argb = uint.Parse(color.TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            // Each shift brings one byte down to the lowest eight bits: "#80FF0000" gives A=0x80,
            // R=0xFF, G=0 and B=0.
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }
}
