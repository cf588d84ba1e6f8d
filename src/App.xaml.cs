namespace com.draravo.mobile.gastracker
{
	using com.draravo.mobile.gastracker.Services.Interfaces;
	using com.draravo.mobile.gastracker.ViewModels;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class App : Application
	{
		private INavigationService mNavigationService;

		public App()
		{
			this.InitializeComponent();
		}

		protected override async void OnStart()
		{
			base.OnStart();

			// Resolved here rather than in the constructor, so lookup happens only once the app
			// starts.
			mNavigationService = ViewModelLocator.Resolve<INavigationService>();
			// async void means exceptions from navigation initialization are not observable by the
			// caller; startup continues before navigation finishes.
			await mNavigationService.InitializeAsync();
		}

		protected override void OnSleep()
		{
		}

		protected override void OnResume()
		{
			base.OnResume();
		}
	}
}
