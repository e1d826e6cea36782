// Stands in for the maker's HTTP client library (RalviVik.Services.Http.Client): only the members this app calls.
using System;
using System.Net;

namespace RalviVik.Services.Http.Client
{
    /// <summary>The error body a server sends with a failed request.</summary>
    public class RequestError
    {
        public string Message { get; set; }
    }

    /// <summary>A request that the server answered with an error status.</summary>
    public class HttpClientRequestException : Exception
    {
        public HttpClientRequestException(HttpStatusCode statusCode, string serverMessage, Exception inner = null)
            : base(string.IsNullOrEmpty(serverMessage) ? "The server answered " + (int)statusCode + " (" + statusCode + ")." : serverMessage, inner)
        {
            StatusCode = statusCode;
            Error = new RequestError { Message = serverMessage };
        }

        public HttpStatusCode StatusCode { get; }

        /// <summary>What the server said; Message is null when it said nothing.</summary>
        public RequestError Error { get; }
    }
}
