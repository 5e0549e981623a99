/*
 * ApiException subtype that callers can catch separately; only this assembly can create one.
 */
using System.Net;

namespace TimeManagerWebClient.Exceptions
{
    public class NotAuthorizedException : ApiException
    {
        internal NotAuthorizedException(string strMessage, HttpStatusCode hscStatus) : base(strMessage, hscStatus)
        {
        }
    }
}
