/*
 * Drives a searchable, paged list of a user's delivery orders. The picker selection decides which
 * input is shown: the text box, the date picker or the customer drop-down. The search command
 * turns that selection into an order type and a query string kept in fields, so pages fetched
 * later while scrolling reuse the same filter. Every fetch goes through LoadOrders, which either
 * replaces or appends to OrderHistory, while IsBusy drops overlapping calls. Initialization fills
 * the customer drop-down from settings and loads the first page of the latest orders. Row commands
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
    /// Deliveries View Model
    /// </summary>
    public class DeliveriesViewModel : BaseViewModel
    {
        #region Private Fields

        private bool mIsSignatureButtonVisible;
        /// <summary>
        /// Picker labels built in the constructor. The search and visibility code compares the
        /// selected text against these same resource strings, so the labels and those comparisons
        /// must stay in step.
        /// </summary>
        private List<string> mSearchByList;
        private int mSearchBySelectedIndex;
        private string mSearchSelectedItem;

        /// <summary>
        /// Customer numbers from settings, refilled on each initialization. The selected entry
        /// feeds the customer-number query.
        /// </summary>
        private ObservableCollection<string> mSearchDropDownList;
        private int mSearchDropDownIndex;
        private string mSearchDropDownSelectedItem;

        /// <summary>
        /// Typed text, read only by the order-number search.
        /// </summary>
        private string mSearchCriteria;
        /// <summary>
        /// Read only by the delivery-date search, which sends just its date part.
        /// </summary>
        private DateTime mSearchDate;

        private bool mIsSearchCriteriaVisible;
        private bool mIsSearchDatePickerVisible;
        private bool mIsSearchDropDownVisible;

        private bool mIsSearchBarVisible;
        private string mSearchExpandLabel;

        /// <summary>
        /// Page number sent to the service, starting at 1. Initialization and each search reset it
        /// to 1, and each scroll-triggered load raises it by one.
        /// </summary>
        private int mPageNumber;
        private int mItemsPerPage;

        private bool mIsEmptyLabelVisible;
        private bool mIsSearchExpanded;

        /// <summary>
        /// Order type of the current filter. It is set by initialization and search and reused
        /// unchanged by scroll loads, so appended pages match the first one.
        /// </summary>
        private UserOrderHistoryTypes mFetchOrdersBy;

        /// <summary>
        /// Filter appended to the request, kept so that scroll loads continue the same search.
        /// Initialization and each search start it from empty.
        /// </summary>
        private string mQueryParams;

        /// <summary>
        /// Turns false once a load returns nothing or fewer rows than a page. Only a non-appending
        /// load sets it back to true.
        /// </summary>
        private bool mHasMoreItems;
        #endregion

        #region Public Commands

        public Command ShowSignatureCommand { get; set; }

        public Command ShowMapCommand { get; set; }

        public Command ShowDetailsCommand { get; set; }

        public Command SearchCommand { get; set; }

        public Command ExpandSearchSectionCommand { get; set; }

        public Command ItemAppearingCommand { get; set; }

        #endregion

        #region Public Properties

        public bool IsSignatureButtonVisible
        {
            get { return mIsSignatureButtonVisible; }

            set { Set(ref mIsSignatureButtonVisible, value); }
        }

        public List<string> SearchByList
        {
            get { return mSearchByList; }
            set { Set(ref mSearchByList, value); }
        }

        public int SearchBySelectedIndex
        {
            get { return mSearchBySelectedIndex; }
            set { Set(ref mSearchBySelectedIndex, value); }
        }

        public string SearchSelectedItem
        {
            get
            {
                return mSearchSelectedItem;
            }
            set
            {
                Set(ref mSearchSelectedItem, value);
                // Visibility is recomputed after the value is stored, because that method reads
                // SearchSelectedItem.
                SetVisibilityBasedOnSelectedSearchItem();
            }
        }

        public ObservableCollection<string> SearchDropDownList
        {
            get { return mSearchDropDownList; }
            set { Set(ref mSearchDropDownList, value); }
        }

        public int SearchDropDownIndex
        {
            get { return mSearchDropDownIndex; }
            set { Set(ref mSearchDropDownIndex, value); }
        }

        public string SearchDropDownSelectedItem
        {
            get { return mSearchDropDownSelectedItem; }
            set { Set(ref mSearchDropDownSelectedItem, value); }
        }

        public string SearchCriteria
        {
            get { return mSearchCriteria; }
            set { Set(ref mSearchCriteria, value); }
        }

        public DateTime SearchDate
        {
            get { return mSearchDate; }
            set { Set(ref mSearchDate, value); }
        }

        public bool IsSearchCriteriaVisible
        {
            get { return mIsSearchCriteriaVisible; }
            set { Set(ref mIsSearchCriteriaVisible, value); }
        }

        public bool IsSearchDatePickerVisible
        {
            get { return mIsSearchDatePickerVisible; }
            set { Set(ref mIsSearchDatePickerVisible, value); }
        }

        public bool IsSearchDropDownVisible
        {
            get { return mIsSearchDropDownVisible; }
            set { Set(ref mIsSearchDropDownVisible, value); }
        }

        public bool IsSearchBarVisible
        {
            get { return mIsSearchBarVisible; }
            set { Set(ref mIsSearchBarVisible, value); }
        }

        public string SearchExpandLabel
        {
            get { return mSearchExpandLabel; }
            set { Set(ref mSearchExpandLabel, value); }
        }

        public int PageNumber
        {
            get { return mPageNumber; }
            set { Set(ref mPageNumber, value); }
        }

        public int ItemsPerPage
        {
            get { return mItemsPerPage; }
            set { Set(ref mItemsPerPage, value); }
        }

        public bool IsEmptyLabelVisible
        {
            get { return mIsEmptyLabelVisible; }
            set { Set(ref mIsEmptyLabelVisible, value); }
        }

        public bool IsSearchExpanded
        {
            get { return mIsSearchExpanded; }
            set 
            {
                // The label is the arrow glyph for the toggle: up while expanded, down while
                // collapsed.
                if (value == true)
                {
                    SearchExpandLabel = FontAwesome.AngleUp;
                }
                else
                {
                    SearchExpandLabel = FontAwesome.AngleDown;
                }
                Set(ref mIsSearchExpanded, value); 
            }
        }

        /// <summary>
        /// Created once in the constructor. LoadOrders clears and adds to this instance rather than
        /// replacing it.
        /// </summary>
        public ObservableCollection<UserOrderHistory> OrderHistory { get; set; }

        #endregion

        #region Constructors

        public DeliveriesViewModel(IDialogService dialogService, INavigationService navigationService,
            ISettingsService settingsService, IAccustarClientService accustarClientService, IMenuService menuService)
            : base(dialogService, navigationService, settingsService, accustarClientService, menuService)
        {
            // Defaults are set before any load. The search section starts expanded, so the label
            // shows the up glyph, and the page size comes from settings.
            OrderHistory = new ObservableCollection<UserOrderHistory>();
            IsSearchBarVisible = false;
            IsSignatureButtonVisible = false;
            ItemsPerPage = GasTrackerSettings.OrdersPerPage;
            IsSearchExpanded = true;

            // Row commands receive the tapped item as the parameter. Anything that isn't a
            // UserOrderHistory arrives as null.
            ShowSignatureCommand = new Command(async (o) => await OnShowSignatureCommand(o as UserOrderHistory));
            ShowMapCommand = new Command(async (o) => await OnShowMapCommand(o as UserOrderHistory));
            ShowDetailsCommand = new Command(async (o) => await OnShowDetailsCommand(o as UserOrderHistory));
            SearchCommand = new Command(async () => await OnSearchCommand());
            ItemAppearingCommand = new Command(async (o) => await OnItemAppearingCommand(o as UserOrderHistory));
            ExpandSearchSectionCommand = new Command(() => OnExpandSearchSectionCommand());

            this.SearchByList = new List<string>();
            this.SearchByList.Add(AppResources.Delivery_SearchPicker_Latest);
            this.SearchByList.Add(AppResources.Delivery_SearchPicker_OrderNumber);
            this.SearchByList.Add(AppResources.Delivery_SearchPicker_CustomerNumber);
            this.SearchByList.Add(AppResources.Delivery_SearchPicker_DeliveryDate);
            this.SearchByList.Add(AppResources.Delivery_SearchPicker_Delivered);
            this.SearchByList.Add(AppResources.Delivery_SearchPicker_Delayed);
            this.SearchByList.Add(AppResources.Delivery_SearchPicker_NotShipped);
            // Index 0 is the first entry added above, the latest-orders choice.
            this.SearchBySelectedIndex = 0;

            this.SearchDropDownList = new ObservableCollection<string>();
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
            // Resets paging and filter state to the unfiltered latest view, so the first load
            // below starts fresh.
            PageNumber = 1;
            mQueryParams = string.Empty;
            mHasMoreItems = true;
            mFetchOrdersBy = UserOrderHistoryTypes.Latest;
            IsEmptyLabelVisible = false;

            //Populate Search Dropdown
            List<AccustarUserCustomers> list = await mSettingsService.GetUserCustomers();
            // Cleared first so that repeated initializations don't duplicate customer numbers.
            this.SearchDropDownList.Clear();
            foreach (var cust in list)
            {
                this.SearchDropDownList.Add(cust.CustomerNumber);
            }
            // The collection raises its own change events; this also notifies bindings of the
            // property itself.
            this.RaisePropertyChanged("SearchDropDownList");
            // With no customers, the index keeps its previous value.
            if (this.SearchDropDownList.Count > 0)
            {
                this.SearchDropDownIndex = 0;
            }
            await base.InitializeAsync(navigationData);
            // Runs after base initialization and does not append, so it replaces any rows already
            // shown.
            await LoadOrders(mFetchOrdersBy, PageNumber, ItemsPerPage, false, mQueryParams);
            
        }

        #endregion

        #region Private Command Methods

        /// <summary>
        /// OnShowSignatureCommand
        /// </summary>
        /// <returns></returns>
        private async Task OnShowSignatureCommand(UserOrderHistory order)
        {
            //Prevent Double Clicks/Taps
            if (!IsBusy)
            {
                // While set, this flag also makes searches, scroll loads and LoadOrders drop their
                // work until the dialog and navigation finish.
                IsBusy = true;
                try
                {
                    string userName = await mSettingsService.GetUserName();

                    string alertMessage = string.Format(AppResources.OrderCard_ViewSignatureQuestion, userName);

                    // The question includes the stored user name. A yes answer starts the email
                    // request.
                    var isConfirmed = await mDialogService.ShowQuestionAsync(AppResources.OrderCard_ViewSignatureQuestionTitle,
                                                                            alertMessage,
                                                                            AppResources.DisplayAlert_Yes,
                                                                            AppResources.DisplayAlert_No);

                    if (isConfirmed)
                    {
                        // The request is started without being awaited, so the page change below
                        // does not wait for the email call.
                        mAccustarClientService.EmailUserDocumentURL(order.PrintId.Value).ConfigureAwait(false);
                    }

                }
                catch (Exception ex)
                {
                    // A failure in the question or email step is only logged; navigation to the
                    // PDF page still follows.
                    DraravoLogger.Error("OnShowSignatureCommand::EmailUserDocumentURL", ex);
                }

                // The PDF page gets the order's PrintId as navigation data, whatever the answer
                // was.
                await mNavigationService.NavigateToAsync<PdfViewModel>(order.PrintId);

                IsBusy = false;
            }
        }

        /// <summary>
        /// OnShowMapCommand
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private async Task OnShowMapCommand(UserOrderHistory order)
        {
            // Passes the whole order to the map page; no busy guard applies to this command.
            await mNavigationService.NavigateToAsync<TrackingMapViewModel>(order);
        }

        /// <summary>
        /// OnShowDetailsCommand
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private async Task OnShowDetailsCommand(UserOrderHistory order)
        {
            await mNavigationService.NavigateToAsync<OrderDetailsViewModel>(order);
        }

        /// <summary>
        /// OnSearchCommand
        /// </summary>
        /// <returns></returns>
        private async Task OnSearchCommand()
        {
            // A search tapped while orders load is dropped, so the query and the list still match.
            if (IsBusy) return;
            try
            {
                // Each search starts from the unfiltered latest view at page 1, and the branches
                // below add at most one filter.
                mFetchOrdersBy = UserOrderHistoryTypes.Latest;
                mQueryParams = string.Empty;
                PageNumber = 1;
                //Latest (default)
                //OrderNumber
                //CustomerNumber
                //DeliveryDate
                //Delivered
                //Delayed
                //NotShipped

                if (SearchSelectedItem == AppResources.Delivery_SearchPicker_CustomerNumber)
                {
                    // Comparisons use the localized picker text. If nothing matches, such as when
                    // no entry is selected, the query stays empty and the latest orders load.
                    string customerNumber = SearchDropDownSelectedItem;
                    // Uses the drop-down's selected text. For example, a selected customer 1234
                    // gives "&CustomerNumber=1234".
                    mQueryParams = $"&CustomerNumber={customerNumber}";
                }
                else if (SearchSelectedItem == AppResources.Delivery_SearchPicker_Delayed)
                {
                    // These filter strings are passed to the service exactly as written.
                    mQueryParams = $"&UnserviceReasonId=[gt:]0";
                }
                else if (SearchSelectedItem == AppResources.Delivery_SearchPicker_Delivered)
                {
                    mQueryParams = $"&UnserviceReasonId=0";
                }
                else if (SearchSelectedItem == AppResources.Delivery_SearchPicker_Latest)
                {
                    mFetchOrdersBy = UserOrderHistoryTypes.Latest;
                }
                else  if (SearchSelectedItem == AppResources.Delivery_SearchPicker_NotShipped)
                {
                    mQueryParams = $"&ShipDate=[null:]";
                }
                else if (SearchSelectedItem == AppResources.Delivery_SearchPicker_OrderNumber)
                {
                    // For example, criteria 5521 gives "&PDDSOrderNumber=5521".
                    mQueryParams = $"&PDDSOrderNumber={this.SearchCriteria}";
                }
                else if (SearchSelectedItem == AppResources.Delivery_SearchPicker_DeliveryDate)
                {
                    // Only the date part is sent: a four-digit year, a two-digit month and a
                    // two-digit day, joined by dashes.
                    mQueryParams = $"&DeliveryDate={this.SearchDate.ToString("yyyy-MM-dd")}";
                }

                // Not appending, so the list is cleared and the more-items flag is reset before
                // the first page of the new filter.
                await LoadOrders(mFetchOrdersBy, PageNumber, ItemsPerPage, false, mQueryParams);
            }
            catch(Exception ex)
            {
                // Errors raised while building the query are logged here; errors inside LoadOrders
                // are handled there.
                DraravoLogger.Error("OnSearchCommand", ex);
            }
        }

        /// <summary>
        /// OnExpandSearchSectionCommand
        /// </summary>
        /// <returns></returns>
        private void OnExpandSearchSectionCommand()
        {
            // Flipping the property also switches the arrow label through its setter.
            this.IsSearchExpanded = !this.IsSearchExpanded;
        }

        /// <summary>
        /// OnItemAppearingCommand
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private async Task OnItemAppearingCommand(UserOrderHistory order)
        {
            try
            {
                // After a short or null page this stops, so scrolling to the end makes no more
                // requests until a new load resets the flag. While a page loads, the rows that
                // appear fetch nothing.
                if (mHasMoreItems && !IsBusy)
                {
                    // For example, with 20 rows and a threshold of 5, rows at index 15 or later
                    // trigger the next page. When the list has no more rows than the threshold,
                    // any row qualifies. An order not in the list gives -1, which qualifies only
                    // when the list is shorter than the threshold.
                    int index = OrderHistory.IndexOf(order);
                    if ((OrderHistory.Count - GasTrackerSettings.OrdersLeftToGetNextPage) <= index)
                    {
                        // The page number rises before the load. The stored type and filter are
                        // reused, so the appended page continues the same query.
                        this.PageNumber += 1;
                        await LoadOrders(mFetchOrdersBy, PageNumber, ItemsPerPage, true, mQueryParams);
                    }
                }
            }
            catch (Exception ex)
            {
                DraravoLogger.Error("OnItemAppearingCommand", ex);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// LoadOrderHistory
        /// </summary>
        private async Task LoadOrders(UserOrderHistoryTypes orderType,int pageNumber, int itemsPerPage, bool appendItems = false, string queryParams = "")
        {
            // Any load that starts while another is running is dropped silently, not queued, and
            // leaves IsBusy to the running load.
            if (IsBusy) return;
            try
            {
                if (!IsBusy)
                {
                    IsBusy = true;
                    this.IsEmptyLabelVisible = false;

                    // A fresh load clears the list and assumes more pages exist until this
                    // response shows otherwise.
                    if (!appendItems)
                    {
                        mHasMoreItems = true;
                        OrderHistory.Clear();
                    }

                    List<UserOrderHistory> orderHistoryList = await mAccustarClientService.GetUserOrderHistory(orderType, pageNumber, itemsPerPage, queryParams);

                    if (orderHistoryList != null)
                    {
                        foreach (var order in orderHistoryList)
                        {
                            OrderHistory.Add(order);
                        }
                    }

                    // A short page marks the end. With 20 per page, a page of 7 stops further
                    // scroll loads. A full page of 20 keeps paging on, and the next request
                    // decides.
                    if((orderHistoryList == null) || (orderHistoryList.Count < itemsPerPage))
                    {
                        mHasMoreItems = false;
                    }

                    // Judged on the whole list, so an appended empty page does not show the empty
                    // label while earlier rows remain.
                    if(OrderHistory.Count > 0)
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
            catch (Exception ex)
            {
                // Load errors go to the shared handler, and the finally still clears IsBusy.
                await ExceptionHandler(ex, true);
            }
            finally
            {
                // Clears the flag after success and failure alike, which re-enables searches,
                // scroll loads and the signature command.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Set Visibility for search view
        /// search bar
        /// pick date
        /// search criteria
        /// </summary>
        private void SetVisibilityBasedOnSelectedSearchItem()
        {
            // The four choices that need no input hide the search bar. Any other value, including
            // order number, customer number, delivery date or null, shows it.
            if ((SearchSelectedItem == AppResources.Delivery_SearchPicker_Delayed) ||
                (SearchSelectedItem == AppResources.Delivery_SearchPicker_Delivered) ||
                (SearchSelectedItem == AppResources.Delivery_SearchPicker_Latest) ||
                (SearchSelectedItem == AppResources.Delivery_SearchPicker_NotShipped))
            {
                //no search bar
                this.IsSearchBarVisible = false;
            }
            else
            {
                this.IsSearchBarVisible = true;
            }

            // Exactly one input is shown: the date picker for delivery date, the drop-down for
            // customer number, and the text box for everything else, even choices whose search bar
            // is hidden.
            if (SearchSelectedItem == AppResources.Delivery_SearchPicker_DeliveryDate)
            {
                this.IsSearchDatePickerVisible = true;
                this.IsSearchCriteriaVisible = false;
                this.IsSearchDropDownVisible = false;
            }
            else if (SearchSelectedItem == AppResources.Delivery_SearchPicker_CustomerNumber)
            {
                this.IsSearchDatePickerVisible = false;
                this.IsSearchCriteriaVisible = false;
                this.IsSearchDropDownVisible = true;
            }
            else
            {
                this.IsSearchDatePickerVisible = false;
                this.IsSearchCriteriaVisible = true;
                this.IsSearchDropDownVisible = false;
            }
        }
        #endregion
    }
}
