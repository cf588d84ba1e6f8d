/*
 * Posts the access token and the refresh token together, as one JSON body, to the token refresh
 * address.
 */
namespace com.draravo.mobile.gastracker.Accustar.Request
{
    public class POST_RefreshToken_Request : BaseRequest
    {
        public POST_RefreshToken_Request(string baseUrl, string accessToken, string refreshToken)
        {
            URL = $"{baseUrl}/api/token/refresh";
            Content = JsonContent(new { AccessToken = accessToken, RefreshToken = refreshToken });
        }
    }
}
