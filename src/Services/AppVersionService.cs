/*
 * Registered with the Xamarin.Forms DependencyService through the assembly attribute; it reports
 * the version string that Xamarin.Essentials reads from the platform.
 */
using com.draravo.mobile.gastracker.Services;
using com.draravo.mobile.gastracker.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(AppVersionService))]
namespace com.draravo.mobile.gastracker.Services
{
    public class AppVersionService : IAppVersionService
    {
        public string GetVersion()
        {
            return AppInfo.VersionString;
        }
    }
}
