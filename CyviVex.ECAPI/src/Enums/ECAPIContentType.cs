/*
 * Content input types 0 to 2, where the default is None.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIContentType : int
    {
        None, /* Not detected */
        HdmiDvi,
        Cob,
    }
}
