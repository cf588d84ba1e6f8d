using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xamarin.Essentials;

namespace com.draravo.mobile.gastracker
{
    /// <summary>
    /// Sets NLog up to write the app's log to a file in the app's data folder.
    /// </summary>
    public static class NLogger
    {
        public static void Configure()
        {
            var config = new LoggingConfiguration();
            var fileTarget = new FileTarget("logfile")
            {
                FileName = Path.Combine(FileSystem.AppDataDirectory, "gastracker.log"),
                Layout = "${longdate} ${level:uppercase=true} ${logger} ${message}"
            };
            config.AddRuleForAllLevels(fileTarget);
            LogManager.Configuration = config;
        }
    }
}
