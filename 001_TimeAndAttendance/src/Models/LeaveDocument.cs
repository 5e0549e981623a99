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
        /// The type follows the file's extension: .pdf, .txt, an image format, else Other.
        /// </summary>
        public LeaveDocument(string strName, byte[] abytBytes) : this(strName, TypeOf(strName), abytBytes)
        {
        }

        private static DocumentTypeEnum TypeOf(string strName)
        {
            switch (Path.GetExtension(strName ?? string.Empty).ToLowerInvariant())
            {
                case ".pdf":
                    return DocumentTypeEnum.PDF;
                case ".txt":
                    return DocumentTypeEnum.Text;
                case ".jpg":
                case ".jpeg":
                case ".png":
                case ".gif":
                case ".bmp":
                    return DocumentTypeEnum.Image;
                default:
                    return DocumentTypeEnum.Other;
            }
        }
    }
}
