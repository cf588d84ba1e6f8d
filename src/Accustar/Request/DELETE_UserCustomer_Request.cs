/*
 * Addresses the unlinking of one customer from a user; both ids are escaped into the path and no
 * body is set.
 */
namespace com.draravo.mobile.gastracker.Accustar.Request
{
    public class DELETE_UserCustomer_Request : BaseRequest
    {
        public DELETE_UserCustomer_Request(string baseUrl, string userId, string customerNumber)
        {
            URL = $"{baseUrl}/api/users/{Escape(userId)}/customers/{Escape(customerNumber)}";
        }
    }
}
