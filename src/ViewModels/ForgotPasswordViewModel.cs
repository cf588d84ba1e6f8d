/*
 * Handles the password-reset screen. The user enters an email, and the reset command validates it,
 * asks the service to send the reset mail, confirms with an alert and goes back. Validation
 * failures and exceptions are shown as alerts instead. IsBusy keeps a second tap from starting
 * another request while one runs.
 */
using com.draravo.mobile.gastracker.Resources;
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.ViewModels
{ 
    /// <summary>
    /// Forgot Password View Model
    /// </summary>
    public class ForgotPasswordViewModel : BaseViewModel
    {
        #region Private Fields

        /// <summary>
        /// Bound to the entry and read only by validation and the reset request.
        /// </summary>
        private string mEmail;

        #endregion

        #region Public Commands

        //Forgot Password Command
        public Command ForgotPasswordCommand { get; set; }

        //Login Command
        public Command LoginCommand { get; set;  }
        #endregion

        #region Public Properties

        public string Email
        {
            get { return mEmail; }
            set 
            { 
                Set(ref mEmail, value);
            }
        }

        #endregion

        #region Constructors

        public ForgotPasswordViewModel(IDialogService dialogService, INavigationService navigationService, IAccustarClientService accustarClientService, ISettingsService settingsService, IMenuService menuService)
            : base(dialogService, navigationService, settingsService, accustarClientService, menuService)
        {
            ForgotPasswordCommand = new Command(async () => await OnForgotPasswordCommand());
            LoginCommand = new Command(async () => await OnLoginCommand());            
        }

        #endregion

        #region Private Command Methods

        /// <summary>
        /// OnForgotPasswordCommand
        /// </summary>
        /// <returns></returns>
        private async Task OnForgotPasswordCommand()
        {
            // A tap while a request runs is dropped before the try, so the finally below does not
            // clear the running request's flag.
            if (IsBusy) return;
            try
            {
                if (!IsBusy)
                {
                    this.IsBusy = true;
                    // Only an email that passes validation reaches the service; otherwise the
                    // joined messages are shown.
                    if (Validate(out string errorMsg) == true)
                    {
                        await mAccustarClientService.ForgotPassword(Email);

                        await mDialogService.ShowAlertAsync(AppResources.ForgotPassword_EmailSentTitle, AppResources.ForgotPassword_EmailSentMessage, AppResources.DisplayAlert_Ok);

                        // Runs after the alert call completes, and only on the success path.
                        await mNavigationService.GoBack();
                    }
                    else
                    {
                        await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Error, errorMsg, AppResources.DisplayAlert_Ok);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure from the service, the alert or navigation is logged and reported with
                // one generic message.
                DraravoLogger.Error("OnForgotPasswordCommand", ex);
                await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Error, AppResources.ForgotPassword_ErrorMessage, AppResources.DisplayAlert_Ok);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// OnLoginCommand
        /// </summary>
        /// <returns></returns>
        private async Task OnLoginCommand()
        {
            // Returns to the previous page rather than opening a login page.
            await mNavigationService.GoBack();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Validate
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        private bool Validate(out string errorMsg)
        {
            // Collects every message and joins them with newlines. The only check is for a null or
            // empty email, so an email made only of spaces passes.
            bool isValid = true;
            errorMsg = string.Empty;
            List<string> errorMessagesList = new List<string>();

            if(string.IsNullOrEmpty(this.Email))
            {
                errorMessagesList.Add(AppResources.Error_EmailRequired);
            }

            if (errorMessagesList.Count > 0)
            {
                isValid = false;
                errorMsg = string.Join(Environment.NewLine, errorMessagesList);
            }

            return isValid;
        }
        #endregion
    }
}
