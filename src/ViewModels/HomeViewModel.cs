/*
 * Shows one day's orders at a time, paged, with commands that move the day back or forward. The
 * current date drives every load: LoadOrders turns it into a delivery-date query, fetches the
 * latest-type orders page by page, and replaces or appends to OrderHistory, while IsBusy drops
 * overlapping loads. Scrolling near the end appends the next page until a short page marks the
 * end. On initialization, orders load only if CheckForLinkedCustomers returns false. Row commands
 * open the signature PDF, tracking map or order details pages.
 */
using com.draravo.mobile.gastracker.Accustar.Models;
using com.draravo.mobile.gastracker.Core;
using com.draravo.mobile.gastracker.Enums;
using com.draravo.mobile.gastracker.Resources;
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.ViewModels
{
    /// <summary>
    /// Home ViewModel
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        #region Private Fields

        /// <summary>
        /// Each field reads the clock separately at construction. After that, the CurrentDate
        /// setter keeps the neighbouring dates in step.
        /// </summary>
        private DateTime mCurrentDate = DateTime.Now;
        private DateTime mPreviousDate = DateTime.Now.AddDays(-1);
        private DateTime mNextDate = DateTime.Now.AddDays(1);

        private int mPageNumber;

        private bool mIsEmptyLabelVisible;

        private int mItemsPerPage;

        /// <summary>
        /// Turns false after an empty or short page. Only a non-appending load sets it back to
        /// true.
        /// </summary>
        private bool mHasMoreItems;
        #endregion

        #region Public Properties

        public DateTime CurrentDate
        {
            get { return mCurrentDate; }
            set 
            {
                Set(ref mCurrentDate, value);
                // Moving the day recomputes both neighbours, one day before and one day after,
                // carrying over the same time of day.
                this.PreviousDate = value.AddDays(-1);
                this.NextDate = value.AddDays(1);
            }
        }

        public DateTime PreviousDate
        {
            get { return mPreviousDate; }
            set { Set(ref mPreviousDate, value); }
        }

        public DateTime NextDate
        {
            get { return mNextDate; }
            set { Set(ref mNextDate, value); }
        }

        public int PageNumber
        {
            get { return mPageNumber; }
            set { Set(ref mPageNumber, value); }
        }

        public bool IsEmptyLabelVisible
        {
            get { return mIsEmptyLabelVisible; }
            set { Set(ref mIsEmptyLabelVisible, value); }
        }

        public int ItemsPerPage
        {
            get { return mItemsPerPage; }
            set { Set(ref mItemsPerPage, value); }
        }

        /// <summary>
        /// Created once in the constructor. Loads clear and fill it in place.
        /// </summary>
        public ObservableCollection<UserOrderHistory> OrderHistory { get; set; }

        #endregion

        #region Public Commands

        public Command PreviousDateCommand { get; set; }

        public Command NextDateCommand { get; set; }

        public Command ShowSignatureCommand { get; set; }

        public Command ShowMapCommand { get; set; }

        public Command ShowOrderDetailsCommand { get; set; }

        public Command ItemAppearingCommand { get; set; }

        #endregion

        #region Contructors
        public HomeViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, IAccustarClientService accustarClientService, IMenuService menuService)
            :base(dialogService, navigationService, settingsService, accustarClientService, menuService)
        {
            ItemsPerPage = GasTrackerSettings.OrdersPerPage;
            OrderHistory = new ObservableCollection<UserOrderHistory>();

            PreviousDateCommand = new Command(async () => await OnPreviousDateCommand());
            NextDateCommand = new Command(async () => await OnNextDateCommand());
            ShowSignatureCommand = new Command(async(o) => await OnShowSignatureCommand(o as UserOrderHistory));
            ShowMapCommand = new Command(async (o) => await OnShowMapCommand(o as UserOrderHistory));
            ShowOrderDetailsCommand = new Command(async (o) => await OnShowOrderDetailsCommand(o as UserOrderHistory));
            ItemAppearingCommand = new Command(async (o) => await OnItemAppearingCommand(o as UserOrderHistory));
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Initialize 
        /// </summary>
        /// <param name="navigationData"></param>
        /// <returns></returns>
        public async override Task InitializeAsync(object navigationData)
        {
            // Resets paging but not CurrentDate, so re-initializing reloads the day already shown.
            PageNumber = 1;
            mHasMoreItems = true;
            this.IsEmptyLabelVisible = false;

            //Initialize
            await base.InitializeAsync(navigationData);

            // When this returns true, nothing is loaded here and the list keeps its current rows.
            if (await CheckForLinkedCustomers() == false)
            {
                await LoadOrders(PageNumber, ItemsPerPage);
            }
        }

        #endregion

        #region Private Command Methods

        /// <summary>
        /// OnItemAppearingCommand
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private async Task OnItemAppearingCommand(UserOrderHistory order)
        {
            try
            {
                if (mHasMoreItems && !IsBusy)
                {
                    int index = OrderHistory.IndexOf(order);
                    // Same rule as the deliveries page: when the visible item is within
                    // OrdersLeftToGetNextPage of the end, the next page loads and is appended.
                    // While a page loads, the rows that appear fetch nothing.
                    if ((OrderHistory.Count - GasTrackerSettings.OrdersLeftToGetNextPage) <= index)
                    {
                        // The page number rises before the load, and the appended page uses the
                        // CurrentDate query as well.
                        this.PageNumber += 1;
                        await LoadOrders(PageNumber, ItemsPerPage, true);
                    }
                }
            }
            catch (Exception ex)
            {
                DraravoLogger.Error("OnItemAppearingCommand", ex);
            }
        }

        /// <summary>
        /// OnPreviousDateCommand
        /// </summary>
        /// <returns></returns>
        private async Task OnPreviousDateCommand()
        {
            // Changing the day always restarts at page 1 and replaces the list. A tap while
            // orders load is dropped, so the day shown and the list still match.
            if (IsBusy) return;
            // Moving the day also updates PreviousDate and NextDate through the setter.
            this.CurrentDate = CurrentDate.AddDays(-1);
            PageNumber = 1;
            await LoadOrders(PageNumber, ItemsPerPage);
        }

        /// <summary>
        /// OnNextDateCommand
        /// </summary>
        /// <returns></returns>
        private async Task OnNextDateCommand()
        {
            if (IsBusy) return;
            this.CurrentDate = CurrentDate.AddDays(1);
            PageNumber = 1;
            await LoadOrders(PageNumber, ItemsPerPage);
        }

        /// <summary>
        /// OnShowSignatureCommand
        /// </summary>
        /// <param name="orderHistory"></param>
        /// <returns></returns>
        private async Task OnShowSignatureCommand(UserOrderHistory orderHistory)
        {
            //Prevent Double Clicks/Taps
            if (!IsBusy)
            {
                // Follows the same flow as the deliveries page: confirm, start the email request,
                // then open the PDF page with the PrintId. Navigation still happens when the
                // question or email step failed and was logged.
                IsBusy = true;
                try
                {
                    string userName = await mSettingsService.GetUserName();

                    string alertMessage = string.Format(AppResources.OrderCard_ViewSignatureQuestion, userName);

                    var isConfirmed = await mDialogService.ShowQuestionAsync(AppResources.OrderCard_ViewSignatureQuestionTitle,
                                                                            alertMessage,
                                                                            AppResources.DisplayAlert_Yes,
                                                                            AppResources.DisplayAlert_No);

                    if (isConfirmed)
                    {
                        // Started without being awaited, so the navigation below does not wait for
                        // it.
                        mAccustarClientService.EmailUserDocumentURL(orderHistory.PrintId.Value).ConfigureAwait(false);
                    }

                }
                catch (Exception ex)
                {
                    DraravoLogger.Error("OnShowSignatureCommand::EmailUserDocumentURL", ex);
                }

                await mNavigationService.NavigateToAsync<PdfViewModel>(orderHistory.PrintId);

                IsBusy = false;
            }
        }

        /// <summary>
        /// OnShowMapCommand
        /// </summary>
        /// <param name="orderHistory"></param>
        /// <returns></returns>
        private async Task OnShowMapCommand(UserOrderHistory orderHistory)
        {
            await mNavigationService.NavigateToAsync<TrackingMapViewModel>(orderHistory);
        }

        /// <summary>
        /// OnShowOrderDetailsCommand
        /// </summary>
        /// <param name="orderHistory"></param>
        /// <returns></returns>
        private async Task OnShowOrderDetailsCommand(UserOrderHistory orderHistory)
        {
            await mNavigationService.NavigateToAsync<OrderDetailsViewModel>(orderHistory);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// LoadOrderHistory
        /// </summary>
        private async Task LoadOrders(int pageNumber, int itemsPerPage, bool appendItems = false)
        {
            // A load that starts while another is running is dropped, and leaves IsBusy to it.
            if (IsBusy) return;
            try
            {
                if (!IsBusy)
                {
                    IsBusy = true;
                    this.IsEmptyLabelVisible = false;

                    if (!appendItems)
                    {
                        mHasMoreItems = true;
                        OrderHistory.Clear();
                    }

                    // Rebuilt from CurrentDate on every call, so each page requests the day shown
                    // at that moment. Only the date part is sent.
                    string queryParam = $"&DeliveryDate={this.CurrentDate.ToString("yyyy-MM-dd")}";

                    // Always the latest type; the date query is the only filter.
                    List<UserOrderHistory> orderHistoryList = await mAccustarClientService.GetUserOrderHistory(UserOrderHistoryTypes.Latest, pageNumber, itemsPerPage, queryParam);

                    if (orderHistoryList != null)
                    {
                        foreach (var order in orderHistoryList)
                        {
                            OrderHistory.Add(order);
                        }
                    }

                    // For example, with 20 per page, a page of 12 ends paging. A full page of 20
                    // lets the next scroll ask again.
                    if ((orderHistoryList == null) || (orderHistoryList.Count < itemsPerPage))
                    {
                        mHasMoreItems = false;
                    }

                    // Judged on the whole list, so an appended empty page leaves earlier rows
                    // showing without the empty label.
                    if (OrderHistory.Count > 0)
                    {
                        this.IsEmptyLabelVisible = false;
                    }
                    else
                    {
                        this.IsEmptyLabelVisible = true;
                    }


                    this.RaisePropertyChanged("OrderHistory");
                }
            }
            catch(Exception ex)
            {
                // Load errors go to the shared handler, and the finally still clears IsBusy.
                await ExceptionHandler(ex, true);
            }
            finally
            {
                // Clears the flag after success and failure alike, which re-enables day changes,
                // scroll loads and the signature command.
                IsBusy = false;
            }
        }
        #endregion
    }
}
