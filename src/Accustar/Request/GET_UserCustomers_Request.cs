/*
 * Addresses the customers linked to a user, with the user id escaped into the path.
 */
namespace com.draravo.mobile.gastracker.Accustar.Request
{
    public class GET_UserCustomers_Request : BaseRequest
    {
        public GET_UserCustomers_Request(string baseUrl, string userId)
        {
            URL = $"{baseUrl}/api/users/{Escape(userId)}/customers";
        }
    }
}
