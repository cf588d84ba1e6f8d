using System;
using Xamarin.Forms.Maps;

namespace com.draravo.mobile.gastracker.Core
{
    /// <summary>
    /// App-wide settings.
    /// </summary>
    public static class GasTrackerSettings
    {
        /// <summary>
        /// Root address of the delivery web service: the setting GASTRACKER_WEBSERVICE_URL, else
        /// the service on this machine.
        /// </summary>
        public static string AccustarWebserviceURL()
        {
            return (Environment.GetEnvironmentVariable("GASTRACKER_WEBSERVICE_URL") ?? "http://localhost:5080").TrimEnd('/');
        }

        public static readonly TimeSpan ClientTimeout = TimeSpan.FromSeconds(30);

        public static readonly TimeSpan FingerPrintTimeOut = TimeSpan.FromSeconds(30);

        public const int OrdersPerPage = 10;

        public const int OrdersLeftToGetNextPage = 3;

        public const string IosStoreId = "000000000";

        public const string SupportEmailAddress = "support@draravo.com";

        public static readonly Position DefaultStartingPosition = new Position(39.8283, -98.5795);
    }
}
