/*
 * Posts an order number and a customer number as a JSON body, to link that customer to the escaped
 * user id.
 */
namespace com.draravo.mobile.gastracker.Accustar.Request
{
    public class POST_AddUserCustomer_Request : BaseRequest
    {
        public POST_AddUserCustomer_Request(string baseUrl, string userId, string orderNumber, string customerNumber)
        {
            URL = $"{baseUrl}/api/users/{Escape(userId)}/customers";
            Content = JsonContent(new { OrderNumber = orderNumber, CustomerNumber = customerNumber });
        }
    }
}
