/*
 * Signs the user in either with the typed email and password, or with a fingerprint check. The
 * fingerprint path reuses stored credentials, or saves the typed ones once they succeed. Both
 * paths get a token through GetAccessToken, which turns failures into alerts and a null result,
 * and finish in CompleteLogin. CompleteLogin stores the token and username and, for a real token,
 * caches the user's customers, sets the menu title, clears the form and navigates back. IsBusy
 * keeps a second login from starting while one is running. Forgot-password and register each open
 * a modal page.
 */
using com.draravo.mobile.gastracker.Accustar.Response;
using com.draravo.mobile.gastracker.Items;
using com.draravo.mobile.gastracker.Resources;
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.Util;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;

using Plugin.Fingerprint.Abstractions;
using com.draravo.mobile.gastracker.Exceptions;

using System.Net.Security;
using System.Net.Http;

namespace com.draravo.mobile.gastracker.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {

        private String mEmail;
        private String mPassword;

        /// <summary>
        /// Used only by the fingerprint login path.
        /// </summary>
        protected readonly IFingerprintService mFingerPrintService;

        public string Email { get { return mEmail; } set { Set(ref mEmail, value);}}
        public string Password { get { return mPassword; } set { Set(ref mPassword, value); } }

        public Command ForgotPasswordCommand { get; set; }
        public Command LoginCommand { get; set; }
        public Command RegisterCommand { get; set; }
        public Command LoginWithFingerprintCommand { get; set; }

        public LoginViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, IAccustarClientService accustarClientService, IMenuService menuService, IFingerprintService fingerPrintService) : base(dialogService, navigationService, settingsService, accustarClientService, menuService)
        {
            mFingerPrintService = fingerPrintService;

            ForgotPasswordCommand = new Command(async () => await OnForgotPasswordCommand());
            LoginCommand = new Command(async () => await OnLoginCommand());
            LoginWithFingerprintCommand = new Command(async () => await OnLoginWithFingerprintCommand());
            RegisterCommand = new Command(async () => await OnRegisterCommand());
        }

        private async Task OnForgotPasswordCommand()
        {
            await mNavigationService.NavigateModalAsync<ForgotPasswordViewModel>();
        }

        private async Task OnLoginCommand()
        {
            // Validation runs before the busy check, so an incomplete form shows its alert even
            // while another login is running.
            if (Validate(out String errorMessage))
            {
                if (!IsBusy)
                {
                    IsBusy = true;

                    try
                    {
                        
                        var accessToken = await GetAccessToken(Email, Password);
                        // GetAccessToken returns null after it has already shown its own alert.
                        // CompleteLogin then keeps any stored token and stays on this page.
                        await CompleteLogin(accessToken, Email);
                    }
                    catch (Exception e)
                    {
                        // GetAccessToken and GetUserCustomers catch their own exceptions. Only
                        // failures from storing settings, the menu service or navigation reach
                        // this handler, and they are only logged.
                        DraravoLogger.Error("LoginPageViewModel::OnLoginCommand", e);
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }
            }
            else
            {
                await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Error, errorMessage, AppResources.DisplayAlert_Ok);
            }

        }

        /// <summary>
        /// There are three cases. Nothing is stored and nothing is typed: the user sees an alert
        /// and no scan happens. Credentials are typed: they are used and then saved if they work.
        /// Only stored credentials exist: those are used.
        /// </summary>
        private async Task OnLoginWithFingerprintCommand()
        {

            if (!IsBusy)
            {
                try
                {
                    IsBusy = true;
                    // Becomes false only when the stored pair is incomplete and the typed pair is
                    // incomplete too.
                    var isValid = true;

                    //Get stored USERNAME/PASSWORD to attempt login from auth
                    var fingerprintUserName = await mSettingsService.GetFingerprintUserName();
                    var fingerprintUserPassword = await mSettingsService.GetFingerprintUserPassword();

                    /*
                     * Check to see if we have existing credentials, if not, then check to see
                     * if we have a new set to save
                     */
                    if (String.IsNullOrEmpty(fingerprintUserName) || String.IsNullOrEmpty(fingerprintUserPassword))
                    {
                        // Reached only when the stored pair is incomplete. In that case the form
                        // must supply both fields before a scan is attempted.
                        if (String.IsNullOrEmpty(Email) || String.IsNullOrEmpty(Password))
                        {
                            DraravoLogger.Info("No username/password provided for new fingerprint");
                            isValid = false;
                            await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Error, AppResources.Login_FingerprintValidation, AppResources.DisplayAlert_Ok);
                        }
                    }

                    if (isValid)
                    {
                        // Supplies the localized title, message and cancel button text for the
                        // platform fingerprint prompt.
                        var authConfig = new AuthenticationRequestConfiguration(AppResources.Fingerprint_LoginTitle, AppResources.Fingerprint_LoginMessage)
                        {
                            CancelTitle = AppResources.Fingerprint_CancelButton
                        };

                        //attempt authentication from the service
                        var authResult = await mFingerPrintService.AuthenticateFingerprintAsync(authConfig, null);
                        // A failed or cancelled scan goes to the else branch below and never
                        // contacts the server.
                        if (authResult.Authenticated)
                        {
                            DraravoLogger.Info("Fingerprint has been authenticated");

                            Token_Response accessToken;

                            /**
                             * Check for existing USERNAME/PASSWORD, if they exist, then just attempt to use those to get the access token
                             * If the USERNAME/PASSWORD do not exists, then we are saving a new combination (from the ui values) and saving locally for use next time.
                            */
                            if (!String.IsNullOrEmpty(Email) && !String.IsNullOrEmpty(Password))
                            {
                                // Typed values take precedence over stored ones. Example: stored
                                // a/x and typed b/y signs in as b, and after success the stored
                                // pair becomes b/y.
                                fingerprintUserName = Email;
                                fingerprintUserPassword = Password;

                                accessToken = await GetAccessToken(fingerprintUserName, fingerprintUserPassword);
                                // The pair is saved only when a token came back, so a wrong typed
                                // password never overwrites working stored credentials.
                                if (accessToken != null)
                                {
                                    //Credentials were valid, then save to be used next time
                                    await mSettingsService.SetFingerprintUserName(fingerprintUserName);
                                    await mSettingsService.SetFingerprintUserPassword(fingerprintUserPassword);

                                    await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Success, AppResources.Fingerprint_CredentialsSaved, AppResources.DisplayAlert_Ok);

                                }

                            }
                            else
                            {
                                // The form is empty or partly filled here. The isValid check above
                                // guarantees the stored pair is complete whenever this branch
                                // runs.
                                accessToken = await GetAccessToken(fingerprintUserName, fingerprintUserPassword);
                            }

                            // The username recorded is whichever pair was actually used, typed or
                            // stored.
                            await CompleteLogin(accessToken, fingerprintUserName);

                        }
                        else
                        {
                            DraravoLogger.Error($"Fingerprint has not been authenticated: {authResult.ErrorMessage}");

                            // NotAvailable gets a dedicated message; every other status shows the
                            // plugin's own error text.
                            if(authResult.Status == FingerprintAuthenticationResultStatus.NotAvailable)
                            {
                                await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Error, AppResources.Fingerprint_ErrorNoFingerprintRegistered, AppResources.DisplayAlert_Ok);
                            }
                            else
                            {
                                await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Error, authResult.ErrorMessage, AppResources.DisplayAlert_Ok);
                            }

                        }
                    }

                }
                catch (Exception e)
                {
                    DraravoLogger.Error("LoginPageViewModel::OnLoginWithFingerprintCommand", e);
                    // Any exception in this path, network-related or not, shows the network-issue
                    // message.
                    await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Error, AppResources.Login_Error_NetworkIssue, AppResources.DisplayAlert_Ok);
                }
                finally
                {
                    IsBusy = false;
                }
            }
            

        }


        private async Task OnRegisterCommand()
        {
            await mNavigationService.NavigateModalAsync<RegisterViewModel>();
        }

        /// <summary>
        /// Fetches and caches the user's customers. Failures are passed to ExceptionHandler and not
        /// rethrown, so login continues without a fresh customer list.
        /// </summary>
        private async Task GetUserCustomers(String userId)
        {
            try
            {
                var customers = await mAccustarClientService.GetUserCustomers(userId);
                await mSettingsService.SetUserCustomers(customers);

            }
            catch (Exception ex)
            {
                await ExceptionHandler(ex, false);
            }
        }

        private void ClearForm()
        {
            Email = String.Empty;
            Password = String.Empty;
        }

        /// <summary>
        /// Collects every missing-field message rather than stopping at the first. Example: both
        /// fields empty gives the two messages joined by a newline, and the method returns false.
        /// </summary>
        private bool Validate(out String errorMsg)
        {
            bool isValid = true;
            errorMsg = String.Empty;

            List<String> errorMsgs = new List<string>();

            if (String.IsNullOrEmpty(Email))
            {
                errorMsgs.Add(AppResources.Error_EmailRequired);
            }

            if (String.IsNullOrEmpty(Password))
            {
                errorMsgs.Add(AppResources.Error_PasswordRequired);
            }

            if (errorMsgs.Count > 0)
            {
                isValid = false;
                errorMsg = String.Join(Environment.NewLine, errorMsgs);
            }

            return isValid;
        }


        /// <summary>
        /// Returns the token or null, and on null the user has already seen an alert. HTTP 401 maps
        /// to the invalid-password message, 404 to username-not-found, and any other status or
        /// exception to the network-issue message.
        /// </summary>
        private async Task<Token_Response> GetAccessToken(String email, String password)
        {
            Token_Response result = null;

            try
            {
                result = await mAccustarClientService.GetAccessToken(email, password);
            }
            catch (SimpleHttpResponseException shre)
            {
                DraravoLogger.Error("LoginPageViewModel::GetAccessToken", shre);

                if (shre.StatusCode == HttpStatusCode.Unauthorized)
                    await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Error, AppResources.Network_Error_InvalidPassword, AppResources.DisplayAlert_Ok);
                else if (shre.StatusCode == HttpStatusCode.NotFound)
                    await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Error, AppResources.Network_Error_UsernameNotFound, AppResources.DisplayAlert_Ok);
                else
                    await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Error, AppResources.Login_Error_NetworkIssue, AppResources.DisplayAlert_Ok);

            }
            catch (Exception e)
            {
                DraravoLogger.Error("LoginPageViewModel::GetAccessToken", e);
                await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Error, AppResources.Login_Error_NetworkIssue, AppResources.DisplayAlert_Ok);

            }

            return result;
        }


        /// <summary>
        /// The username is written even when the token is null; a null token is not stored and
        /// leaves any previous one in place. Customers, menu title, form clearing and navigating
        /// back happen only for a real token.
        /// </summary>
        private async Task CompleteLogin(Token_Response accessToken, String email)
        {
            await mSettingsService.SetAccessToken(accessToken);
            await mSettingsService.SetUserName(email);

            if (accessToken != null)
            {
                // Awaited before navigating, so the customer cache has been written or its failure
                // handled by the time the login page closes.
                await GetUserCustomers(accessToken.UserId);

                mMenuService.SetMenuTitle(email);

                // The form is cleared only for a real token. After a failed attempt the typed
                // email and password stay for a retry.
                ClearForm();
                await mNavigationService.GoBack();
            }
        }

    }
}
