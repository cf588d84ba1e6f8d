/*
 * Tests the client service against the delivery web service, using the app's own registration and
 * the fixture account. A token with a past access expiry is stored. Verification must then give a
 * new token, save it, and that token must work for GetUserCustomers. The old token is then stored
 * again: verification gives null and the saved token is cleared. With the refresh expiry also
 * past, verification still gives null.
 */
using com.draravo.mobile.gastracker.Services.Interfaces;
using Xunit;

namespace Tests
{
    /// <summary>AccustarClientService, as the app creates it, against the delivery web service.</summary>
    public class ClientServiceTests : AppTest
    {
        private readonly IAccustarClientService mClient = Resolve<IAccustarClientService>();
        private readonly ISettingsService mSettings = Resolve<ISettingsService>();

        public ClientServiceTests(PhoneFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public async Task ExpiredAccessTokenIsRefreshedAndARefusedRefreshSignsOut()
        {
            var token = await mClient.GetAccessToken(Email, Password);
            // Only the access part is expired, so verification takes the refresh path rather than
            // failing outright.
            token.AccessTokenExpiration = DateTime.UtcNow.AddMinutes(-1);
            await mSettings.SetAccessToken(token);

            var refreshed = await mClient.VerifyAccessToken();
            Assert.NotEqual(token.AccessToken, refreshed.AccessToken);
            Assert.Equal(refreshed.AccessToken, (await mSettings.GetAccessToken()).AccessToken);
            Assert.NotEmpty(await mClient.GetUserCustomers(refreshed.UserId));

            // The old refresh token was spent by the refresh, so the service refuses it.
            await mSettings.SetAccessToken(token);
            Assert.Null(await mClient.VerifyAccessToken());
            Assert.Null(await mSettings.GetAccessToken());

            // The refresh expiry is now past as well, and verification still returns null.
            token.RefreshTokenExpiration = DateTime.UtcNow.AddMinutes(-1);
            await mSettings.SetAccessToken(token);
            Assert.Null(await mClient.VerifyAccessToken());
        }
    }
}
