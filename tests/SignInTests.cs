/*
 * Checks which screen the app opens at start with and without a stored token, what a sign-in
 * stores, the message each kind of sign-in mistake shows, and that the menu opens each screen and
 * Logout clears the session. The constructor does not sign in, so each test first brings the
 * shared phone into the state it needs.
 */
using com.draravo.mobile.gastracker.Resources;
using com.draravo.mobile.gastracker.Services;
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.ViewModels;
using com.draravo.mobile.gastracker.Views;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    public class SignInTests : AppTest
    {
        public SignInTests(PhoneFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void StartOpensSignInWithoutATokenAndHomeWithOne()
        {
            // The first screen was captured once, when the fixture started the app, before any
            // sign-in.
            Assert.Contains("Sign in with fingerprint", Fixture.FirstScreen);

            SignIn();
            // With the stored settings removed, a fresh start has no token and opens sign-in.
            Resolve<ISettingsService>().RemoveAll();
            Phone.Run(() => Application.Current.SendStart());
            Assert.IsType<LoginView>(Current);

            SignIn();
            Phone.Run(() => Application.Current.SendStart());
            Assert.IsType<HomeView>(Current);
            Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
        }

        [Fact]
        public async Task SignInStoresTheSessionAndGoesHome()
        {
            EnsureSignedIn();
            Open(0);
            SignIn();

            var settings = Resolve<ISettingsService>();
            // The user id and the three linked customers come from the local server's demo
            // account.
            Assert.Equal("u-1001", (await settings.GetAccessToken()).UserId);
            Assert.Equal(Email, await settings.GetUserName());
            Assert.Equal(3, (await settings.GetUserCustomers()).Count);
            Assert.Equal(Email, Resolve<MainViewModel>().MenuTitle);
            Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
            Assert.IsType<HomeView>(Current);
        }

        [Fact]
        public void SignInMistakesShowTheirMessages()
        {
            SignIn("", "");
            // Empty fields report both required-field messages, joined by a newline.
            Assert.Equal(AppResources.Error_EmailRequired + Environment.NewLine + AppResources.Error_PasswordRequired, AlertAnswered("OK"));
            SignIn(Email, "wrong1234");
            Assert.Equal(AppResources.Network_Error_InvalidPassword, AlertAnswered("OK"));
            SignIn("nobody@example.com", Password);
            Assert.Equal(AppResources.Network_Error_UsernameNotFound, AlertAnswered("OK"));

            var client = (AccustarClientService)Resolve<IAccustarClientService>();
            string url = client.BaseUrl;
            // Nothing listens on port 1, so sign-in fails with the network message. The original
            // address is restored afterwards so that later tests reach the server.
            client.BaseUrl = "http://127.0.0.1:1";
            try
            {
                SignIn();
                Assert.Equal(AppResources.Login_Error_NetworkIssue, AlertAnswered("OK"));
            }
            finally
            {
                client.BaseUrl = url;
            }
            Assert.IsType<LoginView>(Current);
        }

        [Fact]
        public async Task MenuOpensEachScreenAndLogoutClearsTheSettings()
        {
            SignIn();
            var screens = new[] { typeof(HomeView), typeof(DeliveriesView), typeof(LinkAccountView), typeof(AboutView) };
            for (int i = 0; i < screens.Length; i++)
            {
                // Menu entries 0 to 3 open the screens in the array's order.
                Open(i);
                Assert.IsType(screens[i], Current);
            }

            SignOut();
            Assert.IsType<LoginView>(Current);
            // Logout removes both the token and the stored user name.
            Assert.Null(await Resolve<ISettingsService>().GetAccessToken());
            Assert.Null(await Resolve<ISettingsService>().GetUserName());
        }
    }
}
