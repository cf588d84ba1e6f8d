/*
 * Shows the app's version text and offers two user actions: opening the store review page for this
 * app and starting an email to the support address. The version text is built once at construction
 * from a localized label and the version service. The rate action picks a store id by platform
 * before calling the rating service. Both actions catch any exception and only log it, so the user
 * sees no error.
 */
using com.draravo.mobile.gastracker.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using com.draravo.mobile.gastracker.Core;
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.Resources;

namespace com.draravo.mobile.gastracker.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        #region Properties
        public Command EmailCommand { get; set; }

        public Command RateAppCommand { get; set; }

        private string mVersionNumber;
        public string VersionNumber
        {
            get { return mVersionNumber; }
            set { this.Set(ref mVersionNumber, value); }
        }
        #endregion

        #region Private Fields
        private readonly IAppVersionService mAppVersionService;
        private readonly IStoreRatingService mStoreRatingService;
        #endregion

        public AboutViewModel(IDialogService dialogService,
                              INavigationService navigationService,
                              ISettingsService settingsService,
                              IAccustarClientService accustarClientService,
                              IAppVersionService appVersionService,
                              IMenuService menuService,
                              IStoreRatingService storeRatingService)
                              : base(dialogService, navigationService, settingsService, accustarClientService, menuService)
        {
            mAppVersionService = appVersionService;
            mStoreRatingService = storeRatingService;

            // Computed only here, so the text never changes for the life of this view model.
            VersionNumber = $"{AppResources.About_Version} {mAppVersionService.GetVersion()}";

            RateAppCommand = new Command(
                () =>
                {
                    OnRateAppCommand();
                });

            // An async lambda given to Command becomes async void, so the try/catch inside
            // OnEmailCommand is what keeps a failure from escaping unobserved.
            EmailCommand = new Command(
                async () =>
                {
                    await OnEmailCommand();
                });
        }

        #region Event Methods
        void OnRateAppCommand()
        {
            try
            {
                string appId = string.Empty;

                // iOS needs the configured store id, while other platforms identify the app by its
                // package name, for example the Android application id.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    appId = GasTrackerSettings.IosStoreId;
                }
                else
                {
                    appId = AppInfo.PackageName;
                }

                // Any failure here or in choosing the id falls to the catch below and is only
                // logged.
                mStoreRatingService.OpenStoreReviewPage(appId);
            }
            catch (Exception ex)
            {
                DraravoLogger.Error(nameof(OnRateAppCommand), ex);
            }
        }

        async Task OnEmailCommand()
        {
            try
            {
                List<string> recipients = new List<string>();
                recipients.Add(GasTrackerSettings.SupportEmailAddress);

                // The body is empty and the recipient array holds exactly one address.
                await Email.ComposeAsync(AppResources.About_Email_Subject, string.Empty, recipients.ToArray());
            }
            catch (Exception ex)
            {
                DraravoLogger.Error(nameof(OnEmailCommand), ex);
            }
        }
        #endregion
    }
}
