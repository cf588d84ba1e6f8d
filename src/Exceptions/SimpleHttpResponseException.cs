using System;
using System.Net;

namespace com.draravo.mobile.gastracker.Exceptions
{
    /// <summary>
    /// A non-success answer of the web service: its status code, and its body as the message.
    /// </summary>
    public class SimpleHttpResponseException : Exception
    {
        public HttpStatusCode StatusCode { get; private set; }

        public SimpleHttpResponseException(HttpStatusCode statusCode, string content) : base(content)
        {
            StatusCode = statusCode;
        }
    }
}
