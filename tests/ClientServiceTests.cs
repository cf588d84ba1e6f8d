using System.Net;
using com.draravo.mobile.gastracker.Accustar.Response;
using com.draravo.mobile.gastracker.Enums;
using com.draravo.mobile.gastracker.Exceptions;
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
        public async Task SignInAnswersTokensOr401Or404()
        {
            var token = await mClient.GetAccessToken(Email, Password);
            Assert.Equal("u-1001", token.UserId);
            Assert.True(token.AccessTokenExpiration > DateTime.UtcNow);

            var wrong = await Assert.ThrowsAsync<SimpleHttpResponseException>(() => mClient.GetAccessToken(Email, "wrong1234"));
            Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
            var unknown = await Assert.ThrowsAsync<SimpleHttpResponseException>(() => mClient.GetAccessToken("nobody@example.com", Password));
            Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
        }

        [Fact]
        public async Task ExpiredAccessTokenIsRefreshedAndARefusedRefreshSignsOut()
        {
            var token = await mClient.GetAccessToken(Email, Password);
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

            token.RefreshTokenExpiration = DateTime.UtcNow.AddMinutes(-1);
            await mSettings.SetAccessToken(token);
            Assert.Null(await mClient.VerifyAccessToken());
        }

        [Fact]
        public async Task OrderHistoryFiltersAndPages()
        {
            await mSettings.SetAccessToken(await mClient.GetAccessToken(Email, Password));

            var delayed = await mClient.GetUserOrderHistory(UserOrderHistoryTypes.Latest, 1, 50, "&UnserviceReasonId=[gt:]0");
            Assert.NotEmpty(delayed);
            Assert.All(delayed, o => Assert.True(o.UnserviceReasonId > 0));
            var notShipped = await mClient.GetUserOrderHistory(UserOrderHistoryTypes.Latest, 1, 50, "&ShipDate=[null:]");
            Assert.All(notShipped, o => Assert.Null(o.ShipDate));

            var all = await mClient.GetUserOrderHistory(UserOrderHistoryTypes.Latest, 1, 50);
            var first = await mClient.GetUserOrderHistory(UserOrderHistoryTypes.Latest, 1, 10);
            var second = await mClient.GetUserOrderHistory(UserOrderHistoryTypes.Latest, 2, 10);
            Assert.Equal(all.Take(20).Select(o => o.PddsOrderId), first.Concat(second).Select(o => o.PddsOrderId));
            Assert.Equal(all.OrderByDescending(o => o.DeliveryDate).Select(o => o.DeliveryDate), all.Select(o => o.DeliveryDate));
        }
    }
}
