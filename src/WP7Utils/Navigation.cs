/*
 * Static helpers over the application's root PhoneApplicationFrame. They navigate to a page by its
 * type name with query arguments, go back, and open or close popups that disable the page and hide
 * its application bar while shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace WP7Utils
{
    public class Navigation
    {
        /// <summary>
        /// args alternate key and value. For example, ("noteid","7","newnote","false") on
        /// "NoteEditView.xaml" gives "/NoteEditView.xaml?noteid=7&amp;newnote=false". Values are
        /// not escaped, and an odd count makes args[i + 1] go out of range.
        /// </summary>
        private static void NavigateToUrl(string url, params string[] args)
        {
            if (!url.StartsWith("/"))
            {
                url = "/" + url;
            }

            string tmp = "";
            for (int i = 0; i < args.Length; i += 2)
            {
                tmp += args[i] + "=" + args[i + 1] + "&";
            }
            if (args.Length > 0)
            {
                // Trim removes the trailing '&' left by the loop.
                url += "?" + tmp.Trim(new char[] { '&' });
            }

            Uri uri = new Uri(url, UriKind.Relative);
            // Navigation is skipped when the frame already shows exactly this URI, query included.
            if (uri != ((PhoneApplicationFrame)(Application.Current.RootVisual)).CurrentSource)
            {
                ((PhoneApplicationFrame)(Application.Current.RootVisual)).Navigate(uri);
            }
        }

        public static void Back()
        {
            ((PhoneApplicationFrame)(Application.Current.RootVisual)).GoBack();
        }

        public static void NavigateToPage<T>(params string[] args)
        {
            Type type = typeof(T);
            // Only the bare type name is used, so the URL is always "/TypeName.xaml".
            string url = type.Name + ".xaml";

            NavigateToUrl(url, args);
        }

        public static void ClosePopup(PhoneApplicationPage page, Popup popup)
        {
            // Undoes OpenPopup's changes in the opposite order.
            page.IsEnabled = true;
            page.ApplicationBar.IsVisible = true;
            page.ApplicationBar.IsMenuEnabled = true;
            popup.IsOpen = false;
        }

        public static void OpenPopup(PhoneApplicationPage page, Popup popup)
        {
            page.IsEnabled = false;
            page.ApplicationBar.IsVisible = false;
            page.ApplicationBar.IsMenuEnabled = false;
            popup.IsOpen = true;
        }
    }
}
