/*
 * Posts the email as a JSON body for a password reset; nothing from the user goes into the
 * address.
 */
namespace com.draravo.mobile.gastracker.Accustar.Request
{
    public class POST_ForgotPassword_Request : BaseRequest
    {
        public POST_ForgotPassword_Request(string baseUrl, string email)
        {
            URL = $"{baseUrl}/api/account/forgotpassword";
            Content = JsonContent(new { Email = email });
        }
    }
}
