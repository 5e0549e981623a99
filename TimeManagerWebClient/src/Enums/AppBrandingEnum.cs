/*
 * Branding variants the config reports; None is the zero default value.
 */
namespace TimeManagerWebClient.Enums
{
    public enum AppBrandingEnum
    {
        None,
        Cyrofen,
        NorriVel
    }
}
