/*
 * Leave attachment holding its raw bytes, file name and DocumentTypeEnum kind.
 */
using TimeManagerWebClient.Enums;

namespace TimeManagerWebClient.Models
{
    public class ApiLeaveDocument
    {
        public string Name { get; set; }

        public DocumentTypeEnum Type { get; set; }

        public byte[] Bytes { get; set; }
    }
}
