/*
 * ApiException subtype for catching not-found failures apart from other API errors.
 */
using System.Net;

namespace TimeManagerWebClient.Exceptions
{
    public class NotFoundException : ApiException
    {
        internal NotFoundException(string strMessage, HttpStatusCode hscStatus) : base(strMessage, hscStatus)
        {
        }
    }
}
