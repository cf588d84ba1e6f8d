/*
 * Addresses one delivery document by its print id; an int needs no escaping.
 */
namespace com.draravo.mobile.gastracker.Accustar.Request
{
    public class GET_UserDocument_Request : BaseRequest
    {
        public GET_UserDocument_Request(string baseUrl, int printId)
        {
            URL = $"{baseUrl}/api/documents/{printId}";
        }
    }
}
