/*
 * Backs the terms page. RegisterViewModel opens it with NavigateModalAsync, and its single command
 * goes back through the navigation service. Initialization adds nothing to the base behaviour.
 */
using System.Threading.Tasks;
using com.draravo.mobile.gastracker.Services.Interfaces;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.ViewModels
{
    public class TermsViewModel : BaseViewModel
    {
        #region Properties
        public Command RegisterCommand { get; set; }
        #endregion

        #region Constructors
        public TermsViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, IAccustarClientService accustarClientService, IMenuService menuService) : base(dialogService, navigationService, settingsService, accustarClientService, menuService)
        {
            RegisterCommand = new Command(async () => await OnRegisterCommand());
        }
        #endregion

        #region Lifecycle
        public override async Task InitializeAsync(object parameter)
        {
            await base.InitializeAsync(parameter);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Closes the terms page through GoBack; nothing is recorded about whether the terms were
        /// read or accepted.
        /// </summary>
        private async Task OnRegisterCommand()
        {
            await mNavigationService.GoBack();
        }
        #endregion
    }
}
