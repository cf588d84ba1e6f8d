/*
 * Posts the five registration fields as one JSON body, keeping the password out of the address; no
 * value is checked here.
 */
namespace com.draravo.mobile.gastracker.Accustar.Request
{
    public class POST_RegisterAccount_Request : BaseRequest
    {
        public POST_RegisterAccount_Request(string baseUrl, string email, string password, string firstName, string lastName, string company)
        {
            URL = $"{baseUrl}/api/account/register";
            Content = JsonContent(new { Email = email, Password = password, FirstName = firstName, LastName = lastName, Company = company });
        }
    }
}
