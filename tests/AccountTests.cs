/*
 * Tests for the sign-in screen's other ways of signing in, driven through its view models. Each
 * test sets view-model fields inside Phone.Run, taps a command, and reads the alert back through
 * AlertAnswered, which answers it with the given button. Each test then checks the page in
 * Current, the saved settings or the fixture's Store. The fingerprint tests first clear any saved
 * fingerprint credentials. They steer the outcome through the GASTRACKER_FINGERPRINT environment
 * variable, which is process-wide and stays set after a test ends.
 */
using com.draravo.mobile.gastracker.Resources;
using com.draravo.mobile.gastracker.Services;
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.ViewModels;
using com.draravo.mobile.gastracker.Views;
using Xunit;

namespace Tests
{
    /// <summary>The sign-in screen's other ways: fingerprint, registration, terms, forgotten password.</summary>
    public class AccountTests : AppTest
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test resolves the view
        /// model afresh.
        /// </summary>
        private readonly LoginViewModel mLogin = Resolve<LoginViewModel>();

        public AccountTests(PhoneFixture fixture) : base(fixture)
        {
        }

        /// <summary>Opens the sign-in screen with no fingerprint credentials saved.</summary>
        private void SignInScreenWithoutFingerprintCredentials()
        {
            OpenSignIn();
            var settings = (SettingsService)Resolve<ISettingsService>();
            settings.RemoveFingerprintUserName();
            settings.RemoveFingerprintUserPassword();
        }

        /// <summary>
        /// Both fields change inside one Phone.Run call, the same way every test changes view-model
        /// state.
        /// </summary>
        private void Fill(string email, string password) => Phone.Run(() =>
        {
            mLogin.Email = email;
            mLogin.Password = password;
        });

        [Fact]
        public void FingerprintSavesTypedCredentialsOnceTheyWorkThenUsesThem()
        {
            // The first tap has no saved credentials, so it can only use the typed Email and
            // Password. The fixture can sign in with that pair, so with "match" they are saved and
            // the credentials-saved alert is shown.
            SignInScreenWithoutFingerprintCredentials();
            Environment.SetEnvironmentVariable("GASTRACKER_FINGERPRINT", "match");
            Fill(Email, Password);
            Tap(mLogin.LoginWithFingerprintCommand);
            Assert.Equal(AppResources.Fingerprint_CredentialsSaved, AlertAnswered("OK"));
            Assert.Empty(Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack);

            SignOut();
            // The email field is empty after sign-out. A second fingerprint sign-in that shows no
            // alert and leaves no modal page can therefore have used only the saved credentials.
            Assert.True(string.IsNullOrEmpty(mLogin.Email));
            Tap(mLogin.LoginWithFingerprintCommand);
            Assert.Null(Phone.Alert);
            Assert.Empty(Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack);
        }

        [Fact]
        public async Task FingerprintMistakesShowTheirMessages()
        {
            SignInScreenWithoutFingerprintCredentials();
            // The cases run in order: empty fields give the validation message first. Filled
            // fields with the variable not yet set to "fail" here give the
            // no-fingerprint-registered message. "fail" gives the recognition message.
            Fill("", "");
            Tap(mLogin.LoginWithFingerprintCommand);
            Assert.Equal(AppResources.Login_FingerprintValidation, AlertAnswered("OK"));

            Fill(Email, Password);
            Tap(mLogin.LoginWithFingerprintCommand);
            Assert.Equal(AppResources.Fingerprint_ErrorNoFingerprintRegistered, AlertAnswered("OK"));

            Environment.SetEnvironmentVariable("GASTRACKER_FINGERPRINT", "fail");
            Tap(mLogin.LoginWithFingerprintCommand);
            Assert.Equal("Fingerprint not recognised", AlertAnswered("OK"));

            Assert.IsType<LoginView>(Current);
            // None of the three failures saved a fingerprint user name, and the screen stays on
            // LoginView.
            Assert.Null(await Resolve<ISettingsService>().GetFingerprintUserName());
        }

        [Fact]
        public void RegisterCreatesTheAccountThenGoesBackToSignIn()
        {
            OpenSignIn();
            Tap(mLogin.RegisterCommand);
            var register = Assert.IsType<RegisterViewModel>(Current.BindingContext);
            // A fresh Guid in the address means the store has no such user yet, so registration
            // can succeed on every run.
            string email = $"new-{Guid.NewGuid():N}@example.com";
            Phone.Run(() =>
            {
                register.FirstName = "Lee";
                register.LastName = "Park";
                register.CompanyName = "Park Orchards";
                register.Email = email;
                register.Password = "Orchard2026";
                register.ConfirmPassword = "Orchard2026";
            });
            // Taps while the account is being registered send nothing more.
            Phone.Run(() =>
            {
                // Three executes in one Phone.Run. Only one success alert may follow: after it is
                // answered, Phone.Alert must be null.
                for (int i = 0; i < 3; i++)
                    register.RegisterCommand.Execute(null);
            });
            Assert.Equal(AppResources.Register_SuccessMessage, AlertAnswered("OK"));
            Assert.Null(Phone.Alert);
            Assert.IsType<LoginView>(Current);
            Assert.NotNull(Fixture.Store.FindUser(email));

            // The same register view model instance is then used to walk the links: register to
            // terms, back to register, then on to sign-in.
            Tap(mLogin.RegisterCommand);
            Tap(register.ShowTermsCommand);
            Assert.IsType<TermsView>(Current);
            Tap(Resolve<TermsViewModel>().RegisterCommand);
            Assert.IsType<RegisterView>(Current);
            Tap(register.LoginCommand);
            Assert.IsType<LoginView>(Current);
        }

        [Fact]
        public void RegisterRulesAndARefusedEmailShowTheirMessages()
        {
            var register = Resolve<RegisterViewModel>();
            // Fills all six fields, taps Register, and returns the alert text after answering OK.
            string Register(string first, string last, string company, string email, string password, string confirm)
            {
                Phone.Run(() =>
                {
                    register.FirstName = first;
                    register.LastName = last;
                    register.CompanyName = company;
                    register.Email = email;
                    register.Password = password;
                    register.ConfirmPassword = confirm;
                });
                Tap(register.RegisterCommand);
                return AlertAnswered("OK");
            }
            // The expected alert lists messages one per line, in the order given here.
            string Lines(params string[] messages) => string.Join(Environment.NewLine, messages);

            Assert.Equal(Lines(AppResources.Error_EmailRequired, AppResources.Error_PasswordRequired, AppResources.Error_FirstNameRequired,
                               AppResources.Error_LastNameRequired, AppResources.Error_CompanyRequired),
                         Register("", "", "", "", "", ""));
            // "abcdefg" is 7 characters with no digit, so both the digit and the length messages
            // appear. The empty confirmation adds no message of its own in the expected text.
            Assert.Equal(Lines(AppResources.Error_PasswordsMustContainDigit, AppResources.Error_PasswordsMustBeOver8Character),
                         Register("Lee", "Park", "Park Orchards", "lee@example.com", "abcdefg", ""));
            // "12345678" and "12345679" differ in their last digit, so the passwords don't match,
            // and neither has a letter.
            Assert.Equal(Lines(AppResources.Error_PasswordsDoNotMatch, AppResources.Error_PasswordsMustContainLetter),
                         Register("Lee", "Park", "Park Orchards", "lee@example.com", "12345678", "12345679"));
            // All the rules pass here. Email is the account the fingerprint test signs in with, so
            // it already exists and the service answers with the register error message.
            Assert.Equal(AppResources.Register_ErrorMessage,
                         Register("Lee", "Park", "Park Orchards", Email, "Orchard2026", "Orchard2026"));
        }

        [Fact]
        public void ForgotPasswordSendsTheResetMailAndGoesBack()
        {
            OpenSignIn();
            Tap(mLogin.ForgotPasswordCommand);
            var forgot = Assert.IsType<ForgotPasswordViewModel>(Current.BindingContext);

            // Three cases in order: an empty address, an address the service rejects, and the
            // fixture's own account. Only the last one returns to sign-in and puts a reset mail in
            // the store.
            Phone.Run(() => forgot.Email = "");
            Tap(forgot.ForgotPasswordCommand);
            Assert.Equal(AppResources.Error_EmailRequired, AlertAnswered("OK"));
            Phone.Run(() => forgot.Email = "nobody@example.com");
            Tap(forgot.ForgotPasswordCommand);
            Assert.Equal(AppResources.ForgotPassword_ErrorMessage, AlertAnswered("OK"));

            Phone.Run(() => forgot.Email = Email);
            Tap(forgot.ForgotPasswordCommand);
            Assert.Equal(AppResources.ForgotPassword_EmailSentMessage, AlertAnswered("OK"));
            Assert.IsType<LoginView>(Current);
            Assert.Contains(Fixture.Store.Mails, m => m.Contains(Email) && m.Contains("Reset your password"));
        }
    }
}
