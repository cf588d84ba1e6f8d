using com.draravo.mobile.gastracker.Enums;

namespace com.draravo.mobile.gastracker.Accustar.Request
{
    public class GET_UserOrderHistory_Request : BaseRequest
    {
        public GET_UserOrderHistory_Request(string baseUrl, UserOrderHistoryTypes historyType, int page, int itemsPerPage, string queryParams)
        {
            // queryParams comes from the view models as it is, each filter starting with "&".
            URL = $"{baseUrl}/api/orders/{historyType}?page={page}&itemsPerPage={itemsPerPage}{queryParams}";
        }
    }
}
