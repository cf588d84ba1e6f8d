/*
 * Signs in by posting the email and password as a JSON body; the address carries nothing from the
 * user.
 */
namespace com.draravo.mobile.gastracker.Accustar.Request
{
    public class POST_Token_Request : BaseRequest
    {
        public POST_Token_Request(string baseUrl, string email, string password)
        {
            URL = $"{baseUrl}/api/token";
            Content = JsonContent(new { Email = email, Password = password });
        }
    }
}
