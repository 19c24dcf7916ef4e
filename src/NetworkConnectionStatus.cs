/*
 * Values follow declaration order from zero: DHCP 0, STATIC 1, CardNotFound 2, UNKNOWN 3.
 */
namespace Elneto.Utilities
{
    public enum NetworkConnectionStatus
    {
        DHCP,
        STATIC,
        CardNotFound,
        UNKNOWN
    }
}
