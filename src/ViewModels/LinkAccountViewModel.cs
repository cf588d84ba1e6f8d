/*
 * Manages the customer accounts linked to the signed-in user. It loads them from the client
 * service on initialize, adds one through a modal that takes an order number and a customer
 * number, and removes one after a yes/no question. After each successful load, add or remove, the
 * settings service receives a new List built from the current items, so the stored list matches
 * what is on screen. IsBusy guards loading and adding, and the modal is opened, confirmed or
 * cancelled by three commands that toggle IsLinkAccountModalVisible.
 */
using com.draravo.mobile.gastracker.Accustar.Models;
using com.draravo.mobile.gastracker.Resources;
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.Util;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.ViewModels
{
    public class LinkAccountViewModel : BaseViewModel
    {
        public string mOrderNumber;
        public string mCustomerNumber;
        /// <summary>
        /// Bound to the link-account modal. It becomes true only in OnLinkAccountCommand and goes
        /// back to false on OK, on cancel, and after every initialize.
        /// </summary>
        private bool mIsLinkAccountModalVisible;

        public Command LinkAccountCommand { get; set; }
        public Command LinkAccountModalOkCommand { get; set; }
        public Command LinkAccountModalCancelCommand { get; set; }
        public Command RemoveCustomerCommand { get; set; }

        public string OrderNumber { get { return mOrderNumber; } set { Set(ref mOrderNumber, value); } }
        public string CustomerNumber { get { return mCustomerNumber; } set { Set(ref mCustomerNumber, value); } }
        public ObservableCollection<AccustarUserCustomers> Customers { get; set; }
        public bool IsLinkAccountModalVisible { get { return mIsLinkAccountModalVisible; } set { Set(ref mIsLinkAccountModalVisible, value); } }

        public LinkAccountViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, IAccustarClientService accustarClientService, IMenuService menuService) : base(dialogService, navigationService, settingsService, accustarClientService, menuService)
        {
            // Created once here. LoadCustomers clears and refills this same instance rather than
            // assigning a new one.
            Customers = new ObservableCollection<AccustarUserCustomers>();

            LinkAccountCommand = new Command(() => OnLinkAccountCommand());
            LinkAccountModalOkCommand = new Command(async() => await OnLinkAccountModalOkCommand());
            LinkAccountModalCancelCommand = new Command(() => OnLinkAccountModalCancelCommand());
            // The command parameter is cast with as, so a parameter of any other type arrives as
            // null.
            RemoveCustomerCommand = new Command(async(c) => await OnRemoveCustomerCommand(c as AccustarUserCustomers));
        }

        public override async Task InitializeAsync(object navigationData)
        {
            await base.InitializeAsync(navigationData);

            await LoadCustomers();
            // Set after loading so the page always starts with the modal closed, even if it was
            // left open on an earlier visit.
            IsLinkAccountModalVisible = false;
        }

        /// <summary>
        /// A call made while IsBusy is already true sends nothing, but the modal still closes
        /// because that step sits after the try/finally. When no access token is stored, nothing is
        /// sent and no alert is shown.
        /// </summary>
        public async Task OnLinkAccountModalOkCommand()
        {
            try
            {
                if (IsBusy == false)
                {
                    IsBusy = true;

                    var tokenStorage = await mSettingsService.GetAccessToken();
                    if (tokenStorage != null)
                    {
                        // A null result from the service is reported with the same error alert
                        // used for exceptions below.
                        var customer = await mAccustarClientService.AddUserCustomer(tokenStorage.UserId, OrderNumber, CustomerNumber);

                        if (customer != null)
                        {
                            Customers.Add(customer);
                            RaisePropertyChanged("Customers");
                            // The List constructor copies the current items, so the stored list is
                            // a snapshot taken after the add.
                            await mSettingsService.SetUserCustomers(new List<AccustarUserCustomers>(Customers));

                            // The inputs are cleared only on success. After a failure the typed
                            // numbers stay in place for another try.
                            OrderNumber = String.Empty;
                            CustomerNumber = String.Empty;
                            await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Success, AppResources.LinkAccount_Success_AddCustomer, AppResources.DisplayAlert_Ok);
                        }
                        else
                        {
                            await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Error, AppResources.LinkAccount_ErrorMsg_AddCustomer, AppResources.DisplayAlert_Ok);
                        }


                    }
                }
            }
            catch (Exception ex)
            {
                // ExceptionHandler runs first, then the user gets the same add-customer error
                // alert as for a null result.
                await ExceptionHandler(ex, true);
                await mDialogService.ShowAlertAsync(AppResources.DisplayAlert_Error, AppResources.LinkAccount_ErrorMsg_AddCustomer, AppResources.DisplayAlert_Ok);

            }
            finally
            {
                IsBusy = false;
            }

            // Outside the try/finally, so the modal closes on success, failure, exception and the
            // busy case alike.
            IsLinkAccountModalVisible = false;
        }

        public void OnLinkAccountModalCancelCommand()
        {
            IsLinkAccountModalVisible = false;
        }

        public void OnLinkAccountCommand()
        {
            IsLinkAccountModalVisible = true;
        }

        /// <summary>
        /// Unlike add and load, this does not check IsBusy on entry. It asks for confirmation
        /// first, using the customer's number and name in the question.
        /// </summary>
        public async Task OnRemoveCustomerCommand(AccustarUserCustomers customer)
        {
            var question = String.Format(AppResources.LinkAccount_QuestionCanDelete, customer.CustomerNumber, customer.CustomerName);
            var answer = await mDialogService.ShowQuestionAsync(AppResources.LinkAccount_QuestionCanDeleteTitle, question, AppResources.DisplayAlert_Yes, AppResources.DisplayAlert_No);

            if (answer)
            {
                try
                {
                    IsBusy = true;
                    // The order is server removal, then the local collection, then storage. If the
                    // server call throws, the list and storage are left unchanged and the error is
                    // only logged, with no alert.
                    await mAccustarClientService.RemoveUserCustomer(customer.UserId, customer.CustomerNumber);

                    Customers.Remove(customer);
                    RaisePropertyChanged("Customers");
                    await mSettingsService.SetUserCustomers(new List<AccustarUserCustomers>(Customers));
                }
                catch (Exception e)
                {
                    DraravoLogger.Error("OnRemoveCustomerCommand", e);
                }
                finally
                {
                    IsBusy = false;
                }
            }

            
        }


        /// <summary>
        /// Reloads the list from the service and caches it in settings. It does nothing if another
        /// operation already holds IsBusy.
        /// </summary>
        private async Task LoadCustomers()
        {
            try
            {
                if (IsBusy == false)
                {
                    IsBusy = true;

                    // Cleared before the token is read. If no token is stored, or the service call
                    // throws, the list stays empty.
                    Customers.Clear();
                    var tokenStorage = await mSettingsService.GetAccessToken();


                    if (tokenStorage != null)
                    {
                        var customers = await mAccustarClientService.GetUserCustomers(tokenStorage.UserId);
                        // The fetched list is stored before being copied into Customers.
                        await mSettingsService.SetUserCustomers(customers);

                        foreach (var customer in customers)
                        {
                            Customers.Add(customer);
                        }

                        RaisePropertyChanged("Customers");
                    }
                }

            }
            catch (Exception ex)
            {
                await ExceptionHandler(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
