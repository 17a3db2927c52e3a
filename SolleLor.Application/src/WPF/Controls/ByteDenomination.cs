/*
 * Lists three byte size units, kilobytes to gigabytes, numbered zero to two.
 */
namespace SolleLor.Application.WPF.Controls
{
    public enum ByteDenomination
    {
        Kilobytes,
        Megabytes,
        Gigabytes
    }
}
