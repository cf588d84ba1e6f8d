// Stand-in for Xamarin.Essentials, which works only on a phone: the members the app calls,
// backed by this machine (a folder for app data, a JSON file for secure storage, the console for mail).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>The app's data folder: GASTRACKER_APPDATA, else a folder under the user's local data.</summary>
        public static string AppDataDirectory =>
            Environment.GetEnvironmentVariable("GASTRACKER_APPDATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "gastracker");
    }

    /// <summary>Key/value strings kept in securestorage.json under FileSystem.AppDataDirectory.</summary>
    public static class SecureStorage
    {
        private static readonly object sLock = new object();

        private static string StorePath => Path.Combine(FileSystem.AppDataDirectory, "securestorage.json");

        private static Dictionary<string, string> Load() =>
            File.Exists(StorePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(StorePath)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();

        private static void Save(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(FileSystem.AppDataDirectory);
            File.WriteAllText(StorePath, JsonConvert.SerializeObject(values));
        }

        public static Task<string> GetAsync(string key)
        {
            lock (sLock)
            {
                return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            lock (sLock)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (sLock)
            {
                var values = Load();
                bool removed = values.Remove(key);
                if (removed)
                    Save(values);
                return removed;
            }
        }
    }

    public static class AppInfo
    {
        public static string PackageName => "com.draravo.mobile.gastracker";

        /// <summary>The version of the assembly that holds the running Application.</summary>
        public static string VersionString =>
            Xamarin.Forms.Application.Current?.GetType().Assembly.GetName().Version?.ToString(3);
    }

    public readonly struct DevicePlatform
    {
        private readonly string mName;

        private DevicePlatform(string name) => mName = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform Create(string name) => new DevicePlatform(name);

        public bool Equals(DevicePlatform other) => string.Equals(mName, other.mName, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => mName?.GetHashCode() ?? 0;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>The platform that the host told Xamarin.Forms it is.</summary>
        public static DevicePlatform Platform => DevicePlatform.Create(Xamarin.Forms.Device.RuntimePlatform);

        public static Version Version => Environment.OSVersion.Version;
    }

    /// <summary>No mail client here: the mail that would be composed is shown on the console.</summary>
    public static class Email
    {
        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            Console.WriteLine($"[mail] To: {string.Join(", ", to)} | Subject: {subject} | Body: {body}");
            return Task.CompletedTask;
        }
    }
}
