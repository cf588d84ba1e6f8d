/*
 * Thin wrapper over the Plugin.Fingerprint library's CrossFingerprint.Current: one method reports
 * whether biometric sign-in is available, the other runs an authentication prompt. Any exception
 * while prompting is logged and turned into a null result, so callers must check for null before
 * reading the result's status.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using com.draravo.mobile.gastracker.Core;
using com.draravo.mobile.gastracker.Util;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

namespace com.draravo.mobile.gastracker.Services
{
    public class FingerprintService : Interfaces.IFingerprintService
    {
        public async Task<FingerprintAvailability> GetAvailabilityAsync()
        {
            return await CrossFingerprint.Current.GetAvailabilityAsync();
        }

        public async Task<FingerprintAuthenticationResult> AuthenticateFingerprintAsync(AuthenticationRequestConfiguration config, CancellationTokenSource cancellationTokenSource = null)
        {
            FingerprintAuthenticationResult result = null;
            try
            {
                // Without a caller-supplied source, one is created that cancels itself after
                // GasTrackerSettings.FingerPrintTimeOut, so the prompt cannot wait indefinitely.
                cancellationTokenSource = cancellationTokenSource ?? new CancellationTokenSource(GasTrackerSettings.FingerPrintTimeOut);
                result = await CrossFingerprint.Current.AuthenticateAsync(config, cancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                DraravoLogger.Error("FingerPrintService::AuthenticateFingerPrintAsync", ex);
            }

            return result;
        }
    }
}
