/*
 * Wraps fingerprint authentication from Plugin.Fingerprint; the cancellation source is optional
 * and may be left null.
 */
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace com.draravo.mobile.gastracker.Services.Interfaces
{
    public interface IFingerprintService
    {
        Task<FingerprintAuthenticationResult> AuthenticateFingerprintAsync(AuthenticationRequestConfiguration config, CancellationTokenSource cancellationTokenSource = null);
    }
}
