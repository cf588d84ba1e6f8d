/*
 * Builds a fixed side menu of five entries and routes taps on them. Logout clears stored settings
 * and opens the login page modally, while every other entry navigates to the view model type it
 * carries. On initialize the stored username is handed to the menu service as the menu title.
 */
using com.draravo.mobile.gastracker.Items;
using com.draravo.mobile.gastracker.Resources;
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.Util;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.ViewModels
{
    public class MainViewModel : BaseViewModel
    {


        private String mMenuTitle;


        public ObservableCollection<GTMenuItem> MenuList { get; set; }
        public Command ItemTappedCommand { get; set; }
        public String MenuTitle { get { return mMenuTitle; } set { Set(ref mMenuTitle, value); } }

        public MainViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, 
            IAccustarClientService accustarClientService, IMenuService menuService) : base(dialogService, navigationService, settingsService, accustarClientService, menuService)
        {
            MenuList = new ObservableCollection<GTMenuItem>();
            // The tapped item is cast with as, so a parameter that is not a GTMenuItem is ignored.
            ItemTappedCommand = new Command(async(p) => await OnItemTappedCommand(p));

            // Filled in the constructor, so the menu exists before InitializeAsync runs.
            PopulateMenuList();
        }


        public override async Task InitializeAsync(object parameter)
        {
            await base.InitializeAsync(parameter);

            // This is the name CompleteLogin stored, which it writes even when the token came back
            // null.
            var menuTitle = await mSettingsService.GetUserName();
            mMenuService.SetMenuTitle(menuTitle);
        }


        private async Task OnItemTappedCommand(object parameter)
        {
            var selectedItem = parameter as GTMenuItem;

            if (selectedItem != null)
            {
                // Logout is recognised by its localized title, so the ViewModelType on that entry
                // is never used for navigation.
                if(selectedItem.Title == AppResources.Menu_Logout)
                {
                    // The token, username and cached customers are cleared before the login screen
                    // opens. The fingerprint credentials stay, for the next fingerprint login.
                    mSettingsService.RemoveAll();

                    // Opened modally. After a successful login, CompleteLogin calls GoBack to
                    // leave the login page.
                    await mNavigationService.NavigateModalAsync<LoginViewModel>();
                }
                else
                {
                    // Navigates by the Type stored on the item rather than a generic parameter.
                    await mNavigationService.NavigateToAsync(selectedItem.ViewModelType);
                }

                

            }
        }

        /// <summary>
        /// The order of the Add calls sets the on-screen order: Home, Deliveries, Link account,
        /// About, Logout.
        /// </summary>
        private void PopulateMenuList()
        {
            MenuList.Add(new GTMenuItem()
            {
                Title = AppResources.Menu_Home,
                Icon = FontAwesome.Home,
                ViewModelType = typeof(HomeViewModel)

            });

            MenuList.Add(new GTMenuItem()
            {
                Title = AppResources.Menu_Deliveries,
                Icon = FontAwesome.TruckLoading,
                ViewModelType = typeof(DeliveriesViewModel)
            });



            MenuList.Add(new GTMenuItem()
            {
                Title = AppResources.Menu_LinkAccount,
                Icon = FontAwesome.Link,
                ViewModelType = typeof(LinkAccountViewModel)
            });

            MenuList.Add(new GTMenuItem()
            {
                Title = AppResources.Menu_About,
                Icon = FontAwesome.Info,
                ViewModelType = typeof(AboutViewModel)
            });

            MenuList.Add(new GTMenuItem()
            {
                Title = AppResources.Menu_Logout,
                Icon = FontAwesome.Logout,
                ViewModelType = typeof(LoginViewModel)
            });
        }

    }
}
