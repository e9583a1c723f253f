namespace Breeze2.Utils
{
    /// <summary>
    /// The call link that a start, or a second start, is given on its command line.
    /// </summary>
    public static class CallUri
    {
        /// <summary>
        /// What a start with this link asks for: a link places a call, none just brings the app
        /// forward.
        /// </summary>
        public enum CallUriIntendedAction
        {
            ForegroundApp,
            Call
        }

        public static CallUriIntendedAction ParseIntendedAction(string uri)
        {
            return string.IsNullOrEmpty(Strip(uri)) ? CallUriIntendedAction.ForegroundApp : CallUriIntendedAction.Call;
        }

        /// <summary>
        /// The link without the blanks and quotes that a shell or browser may leave around it,
        /// e.g. <c> "cyvivex://join/123" </c> gives cyvivex://join/123.
        /// </summary>
        public static string Strip(string uri)
        {
            return uri?.Trim().Trim('"').Trim();
        }
    }
}
