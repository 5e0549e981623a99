/*
 * Copies a leave attachment's name, type and bytes, property by property, into the API model.
 */
using TimeManagerWebClient.Models;

using TimeAndAttendance.Models;

namespace TimeAndAttendance.Extensions
{
    public static class LeaveDocumentExtensions
    {
        public static ApiLeaveDocument ToApiLeaveDocument(this LeaveDocument ldDocument)
        {
            return new ApiLeaveDocument { Name = ldDocument.Name, Type = ldDocument.Type, Bytes = ldDocument.Bytes };
        }
    }
}
