using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.ViewModels;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Phone;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The delivery web service on a free local port, and the app started on the stand-in phone
    /// against it, with its data in a fresh folder: once for the whole run.
    /// </summary>
    public sealed class PhoneFixture : IDisposable
    {
        public WebApplication Server { get; }

        public Store Store { get; }

        public PhoneHost Phone { get; }

        public string FirstScreen { get; }

        public PhoneFixture()
        {
            Environment.SetEnvironmentVariable("GASTRACKER_APPDATA", Directory.CreateTempSubdirectory("gastracker-tests").FullName);
            Server = AccustarServer.Build(new[] { "--Urls=http://127.0.0.1:0" });
            Server.Start();
            Store = Server.Services.GetRequiredService<Store>();
            Environment.SetEnvironmentVariable("GASTRACKER_WEBSERVICE_URL", Server.Urls.First());
            Phone = PhoneHost.Start();
            FirstScreen = Phone.Show();
        }

        public void Dispose()
        {
            Server.StopAsync().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<PhoneFixture>
    {
    }

    /// <summary>Steps a user takes, through the view models that the app's pages are bound to.</summary>
    [Collection("phone")]
    public abstract class AppTest
    {
        public const string Email = "demo@example.com";
        public const string Password = "Passw0rd1";

        protected readonly PhoneFixture Fixture;

        protected AppTest(PhoneFixture fixture)
        {
            Fixture = fixture;
            Environment.SetEnvironmentVariable("GASTRACKER_FINGERPRINT", null);
            while (Phone.Alert != null)
                Phone.Answer(Phone.Alert.Cancel);
        }

        protected PhoneHost Phone => Fixture.Phone;

        protected static T Resolve<T>() where T : class => ViewModelLocator.Resolve<T>();

        protected Page Current => Screen.CurrentPage(Application.Current);

        /// <summary>Runs a command as a tap would, and waits until the app is idle.</summary>
        protected void Tap(Command command, object parameter = null) => Phone.Run(() => command.Execute(parameter));

        /// <summary>The waiting alert's message; the alert is then answered.</summary>
        protected string AlertAnswered(string answer)
        {
            Assert.NotNull(Phone.Alert);
            string message = Phone.Alert.Message;
            Phone.Answer(answer);
            return message;
        }

        /// <summary>Opens a menu entry: 0 Home, 1 Deliveries, 2 Link Account, 3 About, 4 Logout.</summary>
        protected void Open(int menuEntry)
        {
            var main = Resolve<MainViewModel>();
            Tap(main.ItemTappedCommand, main.MenuList[menuEntry]);
        }

        protected void EnsureSignedIn()
        {
            if (Resolve<ISettingsService>().GetAccessToken().Result == null || Current.BindingContext is LoginViewModel)
                SignIn();
        }

        /// <summary>Signs out through the menu's Logout entry, which opens the sign-in screen.</summary>
        protected void SignOut() => Open(4);

        /// <summary>Opens the sign-in screen, signing out, unless it is showing.</summary>
        protected void OpenSignIn()
        {
            if (!(Current.BindingContext is LoginViewModel))
                SignOut();
        }

        /// <summary>Signs in on the sign-in screen, opening it first if it is not showing.</summary>
        protected void SignIn(string email = Email, string password = Password)
        {
            OpenSignIn();
            var login = Resolve<LoginViewModel>();
            Phone.Run(() =>
            {
                login.Email = email;
                login.Password = password;
            });
            Tap(login.LoginCommand);
        }
    }
}
