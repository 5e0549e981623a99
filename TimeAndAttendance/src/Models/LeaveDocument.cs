using System.IO;

using Xamarin.Forms;

using TimeManagerWebClient.Enums;

namespace TimeAndAttendance.Models
{
    /// <summary>
    /// A file attached to a leave request, held in memory.
    /// </summary>
    public class LeaveDocument
    {
        public string Name { get; }

        public DocumentTypeEnum Type { get; }

        public byte[] Bytes { get; }

        // a picture of the document itself when it is an image, else none
        public ImageSource Icon => Type == DocumentTypeEnum.Image ? ImageSource.FromStream(() => new MemoryStream(Bytes)) : null;

        public LeaveDocument(string strName, DocumentTypeEnum dteType, byte[] abytBytes)
        {
            Name = strName;
            Type = dteType;
            Bytes = abytBytes;
        }

        /// <summary>
        /// No type is given, so the type is the enum's default, Other.
        /// </summary>
        public LeaveDocument(string strName, byte[] abytBytes) : this(strName, DocumentTypeEnum.Other, abytBytes)
        {
        }
    }
}
