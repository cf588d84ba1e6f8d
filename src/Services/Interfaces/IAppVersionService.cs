/*
 * Reports the running app's version; AppVersionService provides it.
 */
namespace com.draravo.mobile.gastracker.Services.Interfaces
{
    public interface IAppVersionService
    {
        string GetVersion();
    }
}
