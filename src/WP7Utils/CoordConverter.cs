/*
 * Swaps a point's X and Y when the root frame is in any landscape orientation and returns the
 * point unchanged otherwise. The two methods apply the same swap, which undoes itself, so each one
 * reverses the other.
 */
using System.Windows;
using Microsoft.Phone.Controls;

namespace WP7Utils
{
    public class CoordConverter
    {
        public static Point ScreenToPortrait(Point p)
        {
            var orientation = (Application.Current.RootVisual as PhoneApplicationFrame).Orientation;
            if (orientation == PageOrientation.LandscapeRight ||
                orientation == PageOrientation.LandscapeLeft ||
                orientation == PageOrientation.Landscape)
            {
                // In landscape, (100, 300) becomes (300, 100).
                return new Point(p.Y, p.X);
            }
            else
            {
                return p;
            }
        }

        public static Point PortraitToScreen(Point p)
        {
            var orientation = (Application.Current.RootVisual as PhoneApplicationFrame).Orientation;
            if (orientation == PageOrientation.LandscapeRight ||
                orientation == PageOrientation.LandscapeLeft ||
                orientation == PageOrientation.Landscape)
            {
                return new Point(p.Y, p.X);
            }
            else
            {
                return p;
            }
        }
    }
}
