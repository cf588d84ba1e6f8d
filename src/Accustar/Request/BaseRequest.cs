using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace com.draravo.mobile.gastracker.Accustar.Request
{
    /// <summary>
    /// One call of the web service: its address and, for a POST, its JSON body.
    /// </summary>
    public abstract class BaseRequest
    {
        public string URL { get; protected set; }

        public HttpContent Content { get; protected set; }

        protected static HttpContent JsonContent(object body)
        {
            return new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }

        protected static string Escape(object value)
        {
            return System.Uri.EscapeDataString(value?.ToString() ?? string.Empty);
        }
    }
}
