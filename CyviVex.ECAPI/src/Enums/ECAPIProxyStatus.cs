namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIProxyStatus : int
    {
        /// <summary>
        /// Pending is 0, the default before any proxy exchange; the failure states run from 2 to 6.
        /// </summary>
        Pending, /* Awaiting creds entry or discovery of appropriate auth type*/
        Working, /* Authentication is successful */
        NoResponse, /* Proxy didn't respond to requests */
        NoSupportedAuthType, /* Proxy does not support any of our authentication schemes */
        NeedChangeAuthType, /* Current scheme differs to last working scheme */
        AuthCredsRefused, /* Not authorised to access this resource */
        RefusedRequest, /* Proxy generically refused our request.  This is a generic error */
    }
}
