/*
 * Prepares a PDF view from an integer print id passed on navigation. It reads the stored access
 * token and asks the client service for that document's URL, then exposes both as bindable
 * properties. If the parameter cannot be used, the user sees an alert and the error is logged.
 */
using com.draravo.mobile.gastracker.Accustar.Response;
using com.draravo.mobile.gastracker.Resources;
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.Util;
using System;
using System.Threading.Tasks;

namespace com.draravo.mobile.gastracker.ViewModels
{
    public class PdfViewModel : BaseViewModel
    {
        public string mPdfUrl;
        public string mAccessToken;

        public string PdfUrl { get => mPdfUrl; set => Set(ref mPdfUrl, value); }
        public string AccessToken { get => mAccessToken; set => Set(ref mAccessToken, value); }

        public PdfViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService,
                                 IAccustarClientService accustarClientService, IMenuService menuService)
            : base(dialogService, navigationService, settingsService, accustarClientService, menuService)
        {
        }

        public override async Task InitializeAsync(object parameter)
        {
            await base.InitializeAsync(parameter);

            try
            {
                // The cast throws if parameter is null or is not a boxed int, and the catch below
                // handles that case.
                int printId = (int)parameter;
                await LoadDocument(printId);
            }
            catch (Exception exc)
            {
                await mDialogService.ShowAlertAsync(AppResources.PDF_ErrorGettingDocument, AppResources.DisplayAlert_Error, AppResources.DisplayAlert_Ok);

                DraravoLogger.Error("PdfViewModel::InitializeAsync", exc);
            }
        }

        private async Task LoadDocument(int printId)
        {
            try
            {
                // Skips loading if the view model is already busy.
                if (!IsBusy)
                {
                    IsBusy = true;

                    Token_Response accessToken = await mSettingsService.GetAccessToken();

                    // If no token is stored, AccessToken keeps its previous value.
                    if (accessToken != null)
                        AccessToken = accessToken.AccessToken;

                    string url = mAccustarClientService.GetUserDocumentURL(printId);

                    DraravoLogger.Info(url);

                    PdfUrl = url;
                }
            }
            catch (Exception ex)
            {
                // Errors raised while loading are handled here by the base class handler, so they
                // do not reach the alert in InitializeAsync.
                await ExceptionHandler(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
