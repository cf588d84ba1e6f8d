// Stand-in for Plugin.Fingerprint: a sensor whose answer the setting GASTRACKER_FINGERPRINT chooses:
// "match" (a recognised finger), "fail" (an unrecognised one), anything else or unset (no fingerprint enrolled).
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public enum FingerprintAvailability
    {
        Available,
        NoFingerprint
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Succeeded,
        Failed,
        NotAvailable
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;

        public FingerprintAuthenticationResultStatus Status { get; set; }

        public string ErrorMessage { get; set; }
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }

        public string Reason { get; }

        public string CancelTitle { get; set; }
    }

    public interface IFingerprint
    {
        Task<FingerprintAvailability> GetAvailabilityAsync();

        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config, CancellationToken cancellationToken);
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new SensorStandIn();

        private class SensorStandIn : IFingerprint
        {
            private static string Answer => Environment.GetEnvironmentVariable("GASTRACKER_FINGERPRINT") ?? string.Empty;

            public Task<FingerprintAvailability> GetAvailabilityAsync()
            {
                bool enrolled = Answer == "match" || Answer == "fail";
                return Task.FromResult(enrolled ? FingerprintAvailability.Available : FingerprintAvailability.NoFingerprint);
            }

            /// <summary>
            /// The token is ignored and the result comes at once, while the real plugin waits for a
            /// finger and can be cancelled.
            /// </summary>
            public async Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config, CancellationToken cancellationToken)
            {
                Console.WriteLine($"[fingerprint] {config.Title}: {config.Reason} (answer: {(Answer.Length > 0 ? Answer : "none enrolled")})");
                if (await GetAvailabilityAsync() != FingerprintAvailability.Available)
                    return new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.NotAvailable, ErrorMessage = "No fingerprint enrolled" };
                if (Answer == "match")
                    return new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Succeeded };
                return new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Failed, ErrorMessage = "Fingerprint not recognised" };
            }
        }
    }
}
