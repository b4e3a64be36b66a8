using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;

namespace Taskboard
{
    public partial class App : Application
    {
        /// <summary>
        /// Read by BoardPage to offer the full version; taken from the phone's licence at launch
        /// and activation.
        /// </summary>
        public bool IsTrial { get; private set; }

        public App()
        {
            InitializeComponent();
            // The frame opens the manifest's start page, BoardPage.
            RootVisual = new PhoneApplicationFrame();
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            IsTrial = new LicenseInformation().IsTrial();
            MainModel.GetInstance().LoadFromFile();
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            IsTrial = new LicenseInformation().IsTrial();
            // A preserved instance still holds its boards; a tombstoned one starts with none.
            if (!e.IsApplicationInstancePreserved)
            {
                MainModel.GetInstance().LoadFromFile();
            }
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            MainModel.GetInstance().SaveToFile();
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            MainModel.GetInstance().SaveToFile();
        }
    }
}
