/*
 * Asks for a document to be mailed; the print id goes both into the path and into the JSON body.
 */
namespace com.draravo.mobile.gastracker.Accustar.Request
{
    public class POST_EmailDocument_Request : BaseRequest
    {
        public POST_EmailDocument_Request(string baseUrl, int printId)
        {
            URL = $"{baseUrl}/api/documents/{printId}/email";
            Content = JsonContent(new { PrintId = printId });
        }
    }
}
