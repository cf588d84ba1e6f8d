/*
 * Builds the app's dependency container and gives views access to it. The constructor registers
 * each service interface with SimpleIoc.Default only if it is not yet registered, then registers
 * every view model. Each property then resolves its view model from that container. SimpleIoc
 * returns one cached instance for each type, so a page sees the same view model on every visit,
 * and the services are shared by all view models. Resolve gives the same lookup to code that has
 * no locator instance.
 */
using com.draravo.mobile.gastracker.Services;
using com.draravo.mobile.gastracker.Services.Interfaces;
using GalaSoft.MvvmLight.Ioc;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.ViewModels
{
    /// <summary>
    /// This class contains the view model instances
    /// </summary>
    public class ViewModelLocator
    {
        #region Properties
        /// <summary>
        /// Each getter asks the container every time but gets back the same cached view model,
        /// created on first use with its services filled in by type.
        /// </summary>
        public AboutViewModel About => SimpleIoc.Default.GetInstance<AboutViewModel>();

        public DeliveriesViewModel Deliveries => SimpleIoc.Default.GetInstance<DeliveriesViewModel>();

        public ForgotPasswordViewModel ForgotPassword => SimpleIoc.Default.GetInstance<ForgotPasswordViewModel>();

        public HomeViewModel Home => SimpleIoc.Default.GetInstance<HomeViewModel>();

        public LinkAccountViewModel LinkAccount => SimpleIoc.Default.GetInstance<LinkAccountViewModel>();

        public LoginViewModel Login => SimpleIoc.Default.GetInstance<LoginViewModel>();

        public MainViewModel Main => SimpleIoc.Default.GetInstance<MainViewModel>();

        public OrderDetailsViewModel OrderDetails => SimpleIoc.Default.GetInstance<OrderDetailsViewModel>();

        public PdfViewModel Pdf => SimpleIoc.Default.GetInstance<PdfViewModel>();

        public RegisterViewModel Register => SimpleIoc.Default.GetInstance<RegisterViewModel>();

        public TermsViewModel Terms => SimpleIoc.Default.GetInstance<TermsViewModel>();

        public TrackingMapViewModel TrackingMap => SimpleIoc.Default.GetInstance<TrackingMapViewModel>();
        #endregion

        #region Constructors
        /// <summary>
        /// Services must be registered before any view model is resolved, because view model
        /// constructors take them as parameters.
        /// </summary>
        public ViewModelLocator()
        {
            if (!SimpleIoc.Default.IsRegistered<ISettingsService>())
                SimpleIoc.Default.Register<ISettingsService, SettingsService>();

            if (!SimpleIoc.Default.IsRegistered<IDialogService>())
                SimpleIoc.Default.Register<IDialogService, DialogService>();

            if (!SimpleIoc.Default.IsRegistered<INavigationService>())
                SimpleIoc.Default.Register<INavigationService, NavigationService>();

            if (!SimpleIoc.Default.IsRegistered<IAccustarClientService>())
                SimpleIoc.Default.Register<IAccustarClientService, AccustarClientService>();

            // The app version service has a platform-specific implementation. It comes from
            // Xamarin's DependencyService through a factory that runs when the service is first
            // resolved.
            if (!SimpleIoc.Default.IsRegistered<IAppVersionService>())
                SimpleIoc.Default.Register<IAppVersionService>(() => DependencyService.Get<IAppVersionService>());

            if (!SimpleIoc.Default.IsRegistered<IFingerprintService>())
                SimpleIoc.Default.Register<IFingerprintService, FingerprintService>();

            if (!SimpleIoc.Default.IsRegistered<IMenuService>())
                SimpleIoc.Default.Register<IMenuService, MenuService>();

            if(!SimpleIoc.Default.IsRegistered<IStoreRatingService>())
                SimpleIoc.Default.Register<IStoreRatingService, StoreRatingService>();

            SimpleIoc.Default.Register<AboutViewModel>();
            SimpleIoc.Default.Register<DeliveriesViewModel>();
            SimpleIoc.Default.Register<ForgotPasswordViewModel>();
            SimpleIoc.Default.Register<HomeViewModel>();
            SimpleIoc.Default.Register<LinkAccountViewModel>();
            SimpleIoc.Default.Register<LoginViewModel>();
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<OrderDetailsViewModel>();
            SimpleIoc.Default.Register<PdfViewModel>();
            SimpleIoc.Default.Register<RegisterViewModel>();
            SimpleIoc.Default.Register<TermsViewModel>();
            SimpleIoc.Default.Register<TrackingMapViewModel>();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Static access to the same SimpleIoc.Default container, for callers that have no
        /// ViewModelLocator instance. It works only after the constructor has registered the types.
        /// </summary>
        public static T Resolve<T>() where T : class 
        {
            return SimpleIoc.Default.GetInstance<T>();
        }
        #endregion
    }
}
