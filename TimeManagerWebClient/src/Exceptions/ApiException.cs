/*
 * Error type for failed API calls that keeps the HTTP status code.
 */
using System;
using System.Net;

namespace TimeManagerWebClient.Exceptions
{
    public class ApiException : Exception
    {
        public HttpStatusCode Status { get; }

        /// <summary>
        /// Internal, so only this assembly can create it.
        /// </summary>
        internal ApiException(string strMessage, HttpStatusCode hscStatus) : base(strMessage)
        {
            this.Status = hscStatus;
        }
    }
}
