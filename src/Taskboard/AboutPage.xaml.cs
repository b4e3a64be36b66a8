/*
 * Code-behind for the about page; it only loads the page's XAML.
 */
using Microsoft.Phone.Controls;

namespace Taskboard
{
    public partial class AboutPage : PhoneApplicationPage
    {
        public AboutPage()
        {
            InitializeComponent();
        }
    }
}
