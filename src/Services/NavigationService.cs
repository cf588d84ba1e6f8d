/*
 * Drives page navigation by mapping each view-model type to a page type through naming. Pages are
 * pushed onto the Detail stack of a MasterDetailPage or as modal navigation pages, and then the
 * page's view model gets InitializeAsync with the navigation parameter. InitializeAsync must run
 * first: it creates MainView when no main page exists, initializes its view model, then shows the
 * login modal when VerifyAccessToken returns null and the home page otherwise. NavigateToAsync,
 * GoBack, RemoveBackStackAsync and CurrentPage act only when the main page is a MasterDetailPage.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using com.draravo.mobile.gastracker.Accustar.Response;
using com.draravo.mobile.gastracker.Core;
using com.draravo.mobile.gastracker.ViewModels;
using com.draravo.mobile.gastracker.Views;
using com.draravo.mobile.gastracker.Services.Interfaces;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.Services
{
    public class NavigationService : INavigationService
    {
        private readonly ISettingsService mSettingsService;
        /// <summary>
        /// Used only at startup to check whether a stored token still allows the user to skip the
        /// login screen.
        /// </summary>
        private readonly IAccustarClientService mAccustarClientService;

        public NavigationService(ISettingsService settingsService, IAccustarClientService accustarClientService)
        {
            mSettingsService = settingsService;
            mAccustarClientService = accustarClientService;
        }

        public async Task InitializeAsync()
        {
            // The main view is created only when none exists, so a repeated call keeps the current
            // page and its navigation stacks.
            if (Application.Current.MainPage == null)
            {
                Application.Current.MainPage = new MainView();
            }

            // Initialize the View Model that is the backing code for the MainView
            await (Application.Current.MainPage.BindingContext as MainViewModel).InitializeAsync(null);

            // Check if logged in already
            Token_Response accessToken = null;
            // Any verification failure is logged and leaves the token null, so startup falls back
            // to the login modal instead of failing.
            try
            {
                accessToken = await mAccustarClientService.VerifyAccessToken();
            }
            catch(Exception ex)
            {
                // Need to catch original initialization error with navigating to the login view modal before logging in.
                Util.DraravoLogger.Error(nameof(InitializeAsync), ex);
            }

            if (accessToken == null)
            {
                // If not logged in show the login views
                await NavigateModalAsync<LoginViewModel>();
            }
            else
            {
                // Logged in so show the home page
                await NavigateToAsync<HomeViewModel>();
            }
        }

        /// <summary>
        /// RemoveBackStackAsync
        /// </summary>
        /// <returns></returns>
        public Task RemoveBackStackAsync()
        {
            var masterDetailPage = Application.Current.MainPage as MasterDetailPage;
            if (masterDetailPage != null)
            {
                // Walks from the entry just below the top down to index 0, so only the current
                // page survives; with four pages, indices 2, 1 and 0 are removed. Going backwards
                // keeps the remaining indices valid, and a stack of one or zero pages skips the
                // loop.
                for (int i = masterDetailPage.Detail.Navigation.NavigationStack.Count - 2; i >= 0; i--)
                {
                    var page = masterDetailPage.Detail.Navigation.NavigationStack[i];
                    masterDetailPage.Detail.Navigation.RemovePage(page);
                }
            }

            // Completes at once, since page removal here is synchronous.
            return Task.FromResult(true);
        }

        /// <summary>
        /// GoBack
        /// </summary>
        public async Task GoBack()
        {
            if (Application.Current.MainPage is MasterDetailPage masterDetailPage)
            {
                // An open modal takes priority: it is closed instead of popping the detail stack.
                if (masterDetailPage.Detail.Navigation.ModalStack.Count > 0)
                {
                    await masterDetailPage.Detail.Navigation.PopModalAsync();
                    // If nothing lies under the closed modal, for example after the startup login
                    // modal, the home page is pushed so the detail area is not empty.
                    if(masterDetailPage.Detail.Navigation.NavigationStack.Count == 0)
                    {
                        await NavigateToAsync<HomeViewModel>();
                    }
                }
                else if (masterDetailPage.Detail.Navigation.NavigationStack.Count > 1)
                {
                    // Pops only when more than one page exists, so the root page is never removed.
                    await masterDetailPage.Detail.Navigation.PopAsync();
                }

                // Once no modal remains, the page now on top is reinitialized with a null
                // parameter so it can refresh its data.
                if (masterDetailPage.Detail.Navigation.ModalStack.Count == 0)
                {
                    var page = CurrentPage();
                    if(page?.BindingContext != null)
                    {
                        await (page.BindingContext as BaseViewModel).InitializeAsync(null);
                    }
                }
            }
        }

        /// <summary>
        /// CurrentPage
        /// </summary>
        /// <returns>Page</returns>
        public Page CurrentPage()
        {
            Page currentPage = null;
            if (Application.Current.MainPage is MasterDetailPage masterDetail)
            {
                // The top of the detail stack is the last element of NavigationStack.
                int navStackCount = masterDetail.Detail.Navigation.NavigationStack.Count;
                if (navStackCount > 0)
                {
                    currentPage = masterDetail.Detail.Navigation.NavigationStack[navStackCount - 1];
                }
            }

            // Null when the main page is not a MasterDetailPage or its detail stack is empty.
            return currentPage;
        }

        #region "private methods"
        /// <summary>
        /// CreatePage
        /// </summary>
        /// <param name="viewModelType"></param>
        /// <param name="parameter"></param>
        /// <returns>Page</returns>
        private Page CreatePage(Type viewModelType, object parameter)
        {
            Type pageType = GetPageTypeForViewModel(viewModelType);
            if (pageType == null)
            {
                // Raised when no page type matches the naming rule in GetPageTypeForViewModel.
                throw new Exception($"Cannot locate page type for {viewModelType}");
            }

            // The page is built with its parameterless constructor and no view model is assigned
            // here, so later InitializeAsync calls depend on the BindingContext the page sets
            // itself.
            return Activator.CreateInstance(pageType) as Page;
        }

        /// <summary>
        /// NavigateToAsync
        /// </summary>
        /// <param name="viewModelType"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public async Task NavigateToAsync(Type viewModelType, object parameter)
        {
            Page page = null;
            if (Application.Current.MainPage is MasterDetailPage masterDetailPage)
            {
                // Closes the flyout menu before navigating.
                masterDetailPage.IsPresented = false;

                // Check if the current page is the same as the one we want to create
                // if so we don't want to push another one onto the stack
                page = CurrentPage();
                // Only the top page's view-model type is compared; navigating to the type already
                // on top reuses that page and just reinitializes it with the new parameter.
                if ((page == null) || 
                    (page?.BindingContext?.GetType() != viewModelType))
                {
                    page = CreatePage(viewModelType, parameter);
                    await masterDetailPage.Detail.Navigation.PushAsync(page);
                }

                // A page whose binding context is not a BaseViewModel is shown without
                // initialization.
                if ((page?.BindingContext != null) && (page.BindingContext is BaseViewModel))
                {
                    await (page.BindingContext as BaseViewModel).InitializeAsync(parameter);
                }
            }
        }

        /// <summary>
        /// NavigateToAsync
        /// </summary>
        /// <param name="viewModelType"></param>
        /// <returns></returns>
        public Task NavigateToAsync(Type viewModelType)
        {
            return NavigateToAsync(viewModelType, null);
        }

        /// <summary>
        /// NavigateToAsync<TViewModel>
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <returns></returns>
        public Task NavigateToAsync<TViewModel>() where TViewModel : BaseViewModel
        {
            return NavigateToAsync(typeof(TViewModel), null);
        }

        /// <summary>
        /// NavigateToAsync<TViewModel>
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : BaseViewModel
        {
            return NavigateToAsync(typeof(TViewModel), parameter);
        }

        /// <summary>
        /// NavigateModalAsync
        /// </summary>
        /// <param name="viewModelType"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public async Task NavigateModalAsync(Type viewModelType, object parameter)
        {
            if (Application.Current.MainPage is MasterDetailPage masterDetailPage)
            {
                masterDetailPage.IsPresented = false;
            }

            // Modal pages are wrapped in their own NavigationPage with the bar hidden and pushed
            // without animation onto the main page's navigation, not the Detail stack.
            Page page = CreatePage(viewModelType, parameter);
            NavigationPage.SetHasNavigationBar(page, false);
            NavigationPage nav = new NavigationPage(page);
            await Application.Current.MainPage.Navigation.PushModalAsync(nav, false);

            // Initialization runs after the push, so the view model starts while its page is
            // already on screen.
            await (page.BindingContext as BaseViewModel).InitializeAsync(parameter);
        }

        /// <summary>
        /// NavigateModalAsync<TViewModel>
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <returns></returns>
        public Task NavigateModalAsync<TViewModel>() where TViewModel : BaseViewModel
        {
            return NavigateModalAsync(typeof(TViewModel), null);
        }

        /// <summary>
        /// NavigateModalAsync<TViewModel>
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public Task NavigateModalAsync<TViewModel>(object parameter) where TViewModel : BaseViewModel
        {
            return NavigateModalAsync(typeof(TViewModel), parameter);
        }

        /// <summary>
        /// GetPageTypeForViewModel
        /// </summary>
        /// <param name="viewModelType"></param>
        /// <returns>Type</returns>
        private Type GetPageTypeForViewModel(Type viewModelType)
        {
            // Every "Model" is removed from the full name; for example, a type named
            // ViewModels.LoginViewModel in the app namespace maps to Views.LoginView in the same
            // namespace.
            string viewName = viewModelType.FullName.Replace("Model", string.Empty);

            var viewAssemblyName = viewModelType.GetTypeInfo().Assembly.FullName;

            // The page type is looked up in the view model's own assembly; Type.GetType returns
            // null when no match exists, which CreatePage turns into an exception.
            return Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0}, {1}", viewName, viewAssemblyName));
        }
        #endregion
    }
}
