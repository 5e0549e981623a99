/*
 * Kinds of leave attachment; Other is the zero default for unset values.
 */
namespace TimeManagerWebClient.Enums
{
    public enum DocumentTypeEnum
    {
        Other,
        Image,
        Text,
        PDF
    }
}
