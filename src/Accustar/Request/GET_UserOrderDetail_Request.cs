/*
 * Addresses the lines of one order; the long id goes into the path as it is.
 */
namespace com.draravo.mobile.gastracker.Accustar.Request
{
    public class GET_UserOrderDetail_Request : BaseRequest
    {
        public GET_UserOrderDetail_Request(string baseUrl, long orderId)
        {
            URL = $"{baseUrl}/api/orders/{orderId}/details";
        }
    }
}
