/*
 * Shows one order from the user's history. InitializeAsync takes a UserOrderHistory as its
 * navigation parameter, keeps it, and loads its detail lines sorted by line number. The signature
 * command asks whether to email the signed document, starts that request without awaiting it, and
 * then opens the PDF page with the order's print id. The map command opens the tracking map with
 * the whole order.
 */
using com.draravo.mobile.gastracker.Accustar.Models;
using com.draravo.mobile.gastracker.Resources;
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.Util;
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.ViewModels
{
    public class OrderDetailsViewModel : BaseViewModel
    {

        private UserOrderHistory mOrderHistoryItem;


        public Command ShowSignatureCommand { get; set; }
        public Command ShowMapCommand { get; set; }
        public UserOrderHistory OrderHistoryItem { get { return mOrderHistoryItem; } set { Set(ref mOrderHistoryItem, value); } }

        public ObservableCollection<UserOrderDetail> OrderDetails { get; set; }

        public OrderDetailsViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, 
            IAccustarClientService accustarClientService, IMenuService menuService) : base(dialogService, navigationService, settingsService, accustarClientService, menuService)
        {

            OrderDetails = new ObservableCollection<UserOrderDetail>();

            // Both commands cast their parameter with as, so any other type arrives as null.
            ShowSignatureCommand = new Command(async (o) => await OnShowSignatureCommand(o as UserOrderHistory));
            ShowMapCommand = new Command(async (o) => await OnShowMapCommand(o as UserOrderHistory));
        }

        public override async Task InitializeAsync(object parameter)
        {
            await base.InitializeAsync(parameter);

            // With any other parameter, OrderHistoryItem stays unset and no details are loaded.
            if (parameter is UserOrderHistory order)
            {
                OrderHistoryItem = order;
                await GetOrderDetails(order);
            }
        }

        private async Task GetOrderDetails(UserOrderHistory order)
        {
            try
            {
                if (IsBusy == false)
                {
                    IsBusy = true;

                    // Cleared only when not busy, so a call that finds IsBusy true leaves the
                    // existing lines untouched.
                    OrderDetails.Clear();

                    /**
                     * Needed to order the results, service call doesnt provide proper ordering.
                     */
                    var orderedDetails = (await mAccustarClientService.GetUserOrderDetails(order.PddsOrderId)).OrderBy(o => o.LineNumber);

                    // OrderBy is a stable sort and runs here as the loop enumerates. Example: line
                    // numbers 3, 1, 2 appear as 1, 2, 3, and equal numbers keep the service's
                    // order.
                    foreach (var od in orderedDetails)
                    {
                        OrderDetails.Add(od);
                    }

                    RaisePropertyChanged("OrderDetails");
                }
            }
            catch (Exception ex)
            {
                // The error is only logged, with no alert, and the list may be left empty or
                // partly filled.
                DraravoLogger.Error("OrderDetailsViewModel::GetOrderDetails", ex);
            }
            finally
            {
                IsBusy = false;
            }
        }



        private async Task OnShowSignatureCommand(UserOrderHistory order)
        {
            // The busy flag covers the question dialog and the navigation, but not the background
            // email request.
            if (IsBusy == false)
            {
                IsBusy = true;

                try
                {
                    var userName = await mSettingsService.GetUserName();
                    // The question is formatted with the stored username.
                    var question = String.Format(AppResources.OrderCard_ViewSignatureQuestion, userName);

                    var answer = await mDialogService.ShowQuestionAsync(AppResources.OrderCard_ViewSignatureQuestionTitle, question, AppResources.DisplayAlert_Yes, AppResources.DisplayAlert_No);

                    if (answer)
                    {
                        //Attempt to mail the document signed for in the background, no need to wait for the result
                        mAccustarClientService.EmailUserDocumentURL(order.PrintId.Value).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    DraravoLogger.Error("OnShowSignatureCommand::EmailUserDocumentURL", e);
                }

                // Navigation runs whether the answer was yes or no, and even after a logged
                // exception. It passes PrintId itself, while the email call uses its Value.
                await mNavigationService.NavigateToAsync<PdfViewModel>(order.PrintId);
                IsBusy = false;
            }
        }

        /// <summary>
        /// There is no busy check here; the whole order is passed to the map page.
        /// </summary>
        private async Task OnShowMapCommand(UserOrderHistory order)
        {
            await mNavigationService.NavigateToAsync<TrackingMapViewModel>(order);
        }
    }
}
