/*
 * Holds one request's typed reply alongside any error the transport reports.
 */
namespace CyviVex.ECAPI
{
    public class EcapiResponse<T>
    {
        public T Response { get; set; }
        public Error Error { get; set; }
    }
}
