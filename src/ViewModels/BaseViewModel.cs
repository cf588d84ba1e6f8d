/*
 * Serves as the shared base for the app's view models, holding the injected services and exposing
 * bindable IsBusy and Title values. InitializeAsync is a do-nothing hook that subclasses override
 * to receive navigation data. CheckForLinkedCustomers loads the user's customers from settings
 * and, when there are none, asks whether to open the link-account page and navigates there on yes.
 * Failures from that check go through ExceptionHandler with login redirection turned off.
 * ExceptionHandler logs every exception and, only when asked to, opens the login page modally on
 * an HTTP 401.
 */
using com.draravo.mobile.gastracker.Accustar.Models;
using com.draravo.mobile.gastracker.Exceptions;
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.Util;
using GalaSoft.MvvmLight;
using System.Threading.Tasks;
using Xamarin.Forms;
using com.draravo.mobile.gastracker.Resources;
using System.Collections.Generic;
using System;
using System.Net;

namespace com.draravo.mobile.gastracker.ViewModels
{
    public class BaseViewModel : ViewModelBase
    {
        protected readonly IAccustarClientService mAccustarClientService;
        protected readonly IDialogService mDialogService;
        protected readonly INavigationService mNavigationService;
        protected readonly ISettingsService mSettingsService;
        protected readonly IMenuService mMenuService;

        #region Properties
        bool mIsBusy = false;
        public bool IsBusy
        {
            get { return mIsBusy; }
            // MvvmLight's Set stores the value and raises PropertyChanged only when it differs
            // from the current one.
            set { this.Set(ref mIsBusy, value); }
        }

        string mTitle = string.Empty;
        public string Title
        {
            get { return mTitle; }
            set { this.Set(ref mTitle, value); }
        }
        #endregion

        public BaseViewModel(IDialogService dialogService,
                             INavigationService navigationService,
                             ISettingsService settingsService,
                             IAccustarClientService accustarClientService,
                             IMenuService menuService)
        {
            mDialogService = dialogService;
            mNavigationService = navigationService;
            mSettingsService = settingsService;
            mAccustarClientService = accustarClientService;
            mMenuService = menuService;
        }

        #region Public Methods
        public virtual Task InitializeAsync(object navigationData)
        {
            // Returns an already completed task, so awaiting it in a subclass that does not
            // override costs nothing.
            return Task.FromResult(false);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns true only when no customers were found and the user answered yes; a null list
        /// and an empty list are both treated as having no customers.
        /// </summary>
        protected async Task<bool> CheckForLinkedCustomers()
        {
            bool showLinkedCustomerPage = false;
            try
            {
                List<AccustarUserCustomers> customers = await mSettingsService.GetUserCustomers();
                if (customers == null || customers.Count == 0)
                {
                    showLinkedCustomerPage = await mDialogService.ShowQuestionAsync(AppResources.Question_TitleNoLinkedCustomers, AppResources.Question_NoLinkedCustomers, AppResources.DisplayAlert_Yes, AppResources.DisplayAlert_No);
                    if (showLinkedCustomerPage)
                    {
                        await mNavigationService.NavigateToAsync<LinkAccountViewModel>();
                    }
                }
            }
            catch (Exception ex)
            {
                // Passing false means an unauthorized error here is logged but never sends the
                // user to login. The returned value is whatever was set before the failure, so a
                // throw while loading customers returns false.
                await ExceptionHandler(ex, false);
            }

            return showLinkedCustomerPage;
        }

        protected async Task ExceptionHandler(Exception exc, bool goToLoginPageOnUnauthorized)
        {
            DraravoLogger.Error("ExceptionHandler", exc);
            // The as cast gives null for any other exception type, which ends the condition early,
            // so those exceptions are only logged and never rethrown.
            SimpleHttpResponseException responseException = exc as SimpleHttpResponseException;
            if (responseException != null && responseException.StatusCode == HttpStatusCode.Unauthorized && goToLoginPageOnUnauthorized)
            {
                await mNavigationService.NavigateModalAsync<LoginViewModel>();
            }
        }
        #endregion
    }
}
