/*
 * Backs the account registration form. The six input fields bind to properties, and three commands
 * handle going back to login, registering and opening the terms. A register tap passes through a
 * busy guard, then Validate, then the Accustar client call. On success it sets the menu title to
 * the email, empties the form, shows a success alert and navigates back. Every error message is
 * gathered into one alert, and the busy flag is reset on every exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.draravo.mobile.gastracker.Resources;
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.Util;
using GalaSoft.MvvmLight.Ioc;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.ViewModels
{
    public class RegisterViewModel : BaseViewModel
    {
        #region Fields
        private string mFirstName;
        private string mLastName;
        private string mCompanyName;
        private string mEmail;
        private string mPassword;
        private string mConfirmPassword;
        #endregion

        #region Properties
        public string FirstName
        {
            get => mFirstName;
            set => Set(ref mFirstName, value);
        }

        public string LastName
        {
            get => mLastName;
            set => Set(ref mLastName, value);
        }

        public string CompanyName
        {
            get => mCompanyName;
            set => Set(ref mCompanyName, value);
        }

        public string Email
        {
            get => mEmail;
            set => Set(ref mEmail, value);
        }

        public string Password
        {
            get => mPassword;
            set => Set(ref mPassword, value);
        }

        public string ConfirmPassword
        {
            get => mConfirmPassword;
            set => Set(ref mConfirmPassword, value);
        }

        public Command LoginCommand { get; set; }
        public Command RegisterCommand { get; set; }
        public Command ShowTermsCommand { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// SimpleIoc fills constructor parameters by type, so their order here need not match the
        /// base constructor's. Each command wraps its async handler in an async lambda.
        /// </summary>
        public RegisterViewModel(IDialogService dialogService, INavigationService navigationService, IAccustarClientService accustarClientService, ISettingsService settingsService, IMenuService menuService) : base(dialogService, navigationService, settingsService, accustarClientService, menuService)
        {
            LoginCommand = new Command(async () => await OnLoginCommand());
            RegisterCommand = new Command(async () => await OnRegisterCommand());
            ShowTermsCommand = new Command(async () => await OnShowTermsCommand());
        }
        #endregion

        #region Methods
        private async Task OnLoginCommand()
        {
            await mNavigationService.GoBack();
        }

        /// <summary>
        /// Leaves IsBusy set for the whole call, so repeated taps during a registration request do
        /// nothing.
        /// </summary>
        private async Task OnRegisterCommand()
        {
            if (IsBusy) return;
            try
            {
                if (!IsBusy)
                {
                    IsBusy = true;

                    if (Validate(out var errorMessage))
                    {
                        var accountInfo = await mAccustarClientService.RegisterAccount(Email, Password, FirstName, LastName, CompanyName);
                        // A null account result shows no message; the finally block only clears
                        // the busy flag.
                        if (accountInfo != null)
                        {
                            mMenuService.SetMenuTitle(Email);
                            // SimpleIoc hands out one cached instance, so the form is emptied to
                            // keep the next visit from showing the old entries and password.
                            ClearForm();
                            await mDialogService.ShowAlertAsync(AppResources.Register_SuccessTitle, AppResources.Register_SuccessMessage, AppResources.DisplayAlert_Ok);
                            await mNavigationService.GoBack();
                        }
                    }
                    else
                    {
                        await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Error, errorMessage, AppResources.DisplayAlert_Ok);
                    }
                }
            }
            catch(Exception ex)
            {
                DraravoLogger.Error("OnRegisterCommand", ex);
                await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Error, AppResources.Register_ErrorMessage, AppResources.DisplayAlert_Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task OnShowTermsCommand()
        {
            await mNavigationService.NavigateModalAsync<TermsViewModel>();
        }

        private void ClearForm()
        {
            CompanyName = string.Empty;
            ConfirmPassword = string.Empty;
            Email = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            Password = string.Empty;
        }

        /// <summary>
        /// Collects every failing rule rather than stopping at the first, and joins the messages
        /// with new lines into one alert. For example, empty names plus password "abc" yields the
        /// three required-name messages plus the digit and 8-character messages.
        /// </summary>
        private bool Validate(out string errorMsg)
        {
            bool result = true;
            errorMsg = string.Empty;

            var errorList = new List<string>();

            if (string.IsNullOrEmpty(Email))
                errorList.Add(AppResources.Error_EmailRequired);
            if (string.IsNullOrEmpty(Password))
                errorList.Add(AppResources.Error_PasswordRequired);
            if (string.IsNullOrEmpty(FirstName))
                errorList.Add(AppResources.Error_FirstNameRequired);
            if (string.IsNullOrEmpty(LastName))
                errorList.Add(AppResources.Error_LastNameRequired);
            if (string.IsNullOrEmpty(CompanyName))
                errorList.Add(AppResources.Error_CompanyRequired);

            // The mismatch is reported only when both password fields are filled, so an empty
            // ConfirmPassword passes this check.
            if (!string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(ConfirmPassword) && Password != ConfirmPassword)
                errorList.Add(AppResources.Error_PasswordsDoNotMatch);

            // The password needs at least 8 characters, one digit and one letter. "password1"
            // passes; "12345678" fails only the letter rule. char.IsLetter and char.IsDigit accept
            // Unicode letters and digits, not only ASCII.
            if (!string.IsNullOrEmpty(Password))
            {
                bool missingNumeric = !Password.Any(char.IsDigit);
                if (missingNumeric)
                    errorList.Add(AppResources.Error_PasswordsMustContainDigit);

                bool missingMinimumChars = Password.Length < 8;
                if (missingMinimumChars)
                    errorList.Add(AppResources.Error_PasswordsMustBeOver8Character);

                bool missingCharacter = !Password.Any(char.IsLetter);
                if (missingCharacter)
                    errorList.Add(AppResources.Error_PasswordsMustContainLetter);
            }

            if (errorList.Count > 0)
            {
                result = false;
                errorMsg = string.Join(Environment.NewLine, errorList);
            }
            
            return result;
        }
        #endregion
    }
}
