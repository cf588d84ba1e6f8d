/*
 * Sets up the app by creating the data folder, turning on fast renderers for older Android,
 * configuring logging and showing the main view, then prepares navigation when the app starts.
 */
namespace com.draravo.mobile.gastracker
{
	using System.IO;
	using com.draravo.mobile.gastracker.Services.Interfaces;
	using com.draravo.mobile.gastracker.ViewModels;
	using com.draravo.mobile.gastracker.Views;
	using Xamarin.Essentials;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class App : Application
	{
		private INavigationService mNavigationService;

		public App()
		{
			this.InitializeComponent();

			if (!Directory.Exists(FileSystem.AppDataDirectory))
			{
				Directory.CreateDirectory(FileSystem.AppDataDirectory);
			}

			// Only Android releases below version 9 get the experimental fast renderers flag.
			if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major < 9)
				Device.SetFlags(new[] { "FastRenderers_Experimental" });

			NLogger.Configure();

			MainPage = new MainView();
		}

		protected override async void OnStart()
		{
			base.OnStart();

			mNavigationService = ViewModelLocator.Resolve<INavigationService>();
			// Awaited inside async void, so OnStart returns before navigation has finished
			// initializing.
			await mNavigationService.InitializeAsync();
		}

		protected override void OnSleep()
		{
			base.OnSleep();
		}

		protected override void OnResume()
		{
			base.OnResume();
			// Resuming swaps in a new MainView, discarding the previous page's state.
			MainPage = new MainView();
		}
	}
}
