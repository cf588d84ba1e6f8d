using System;

namespace com.draravo.mobile.gastracker.Accustar.Response
{
    /// <summary>
    /// Tokens issued at sign-in, registration and refresh; expiry times are UTC.
    /// </summary>
    public class Token_Response
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public DateTime AccessTokenExpiration { get; set; }

        public DateTime RefreshTokenExpiration { get; set; }

        public string UserId { get; set; }
    }
}
