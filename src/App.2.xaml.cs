using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using NLog;

namespace com.draravo.mobile.gastracker
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // Creates the data folder before logging is configured.
            if (!Directory.Exists(FileSystem.AppDataDirectory))
            {
                Directory.CreateDirectory(FileSystem.AppDataDirectory);
            }

            // Fast renderers are enabled only on Android versions below major 9; other platforms
            // and newer Android keep the default renderers.
            if (Device.Info.Platform == DevicePlatform.Android && Device.Info.Version.Major < 9)
                Device.SetFlags(new[] { "FastRenderers_Experimental" });

            NLogger.Configure();

            MainPage = new MainPage();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Resuming rebuilds the main page, discarding its previous state.
            MainPage = new MainPage();
        }
        protected override void OnSleep()

        {
            base.OnSleep();
        }
    }
}
