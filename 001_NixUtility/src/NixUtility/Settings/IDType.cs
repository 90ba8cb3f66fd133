/*
 * Enumerates identifier kinds; NONE comes first, so it is the default value.
 */
namespace NixUtility.Settings
{
    public enum IDType
    {
        NONE,
        IMEI,
        UUID,
        SYSTEMID
    }
}
