/*
 * Local content types 0 to 2; None is the zero default.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum LocalContentType : int
    {
        None, /* Not detected */
        HdmiDvi,
        Pronto,
    }
}
