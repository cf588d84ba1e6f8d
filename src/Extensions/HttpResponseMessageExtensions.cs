using System.Net.Http;
using System.Threading.Tasks;
using com.draravo.mobile.gastracker.Exceptions;

namespace com.draravo.mobile.gastracker.Extensions
{
    public static class HttpResponseMessageExtensions
    {
        /// <summary>
        /// Throws a SimpleHttpResponseException with the status code and the body of a
        /// non-success response.
        /// </summary>
        public static async Task EnsureSuccessStatusCodeAsync(this HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            var content = await response.Content.ReadAsStringAsync();

            throw new SimpleHttpResponseException(response.StatusCode, content);
        }
    }
}
