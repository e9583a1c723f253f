using Newtonsoft.Json;

namespace CyviVex.ECAPI
{
    // Allows a shorter log string to be used (and logged somewhere safe) rather than a blob of JSON
    // (eg. the search responses contain privacy sensitive information, so just record how many matches that
    // a particular search got)
    public interface ILogDifferently
    {
        string LogString { get; }
    }

    public class LogDifferently : ILogDifferently
    {
        /// <summary>
        /// Marked so the log string itself is not written out as part of the logged object.
        /// </summary>
        [DontLogThis]
        public virtual string LogString => "";

        /// <summary>
        /// Wraps the text in markers so that log handling can tell where sensitive content starts
        /// and ends. msg must not be null, because ToString is called on it directly.
        /// </summary>
        public static string Sanitise(object msg)
        {
            return "<∅>" + msg.ToString() + "</∅>";
        }
    }

    public class Error : LogDifferently
    {
        /// <summary>
        /// Both fields are required, so an error payload missing either one fails deserialisation
        /// instead of giving a half-filled Error.
        /// </summary>
        [JsonProperty("error_code", Required = Required.Always)]
        public int Code { get; set; }

        [JsonProperty("error_message", Required = Required.Always)]
        public string Message { get; set; }

        public void Log()
        {
        }

        /// <summary>
        /// Logs the server message and code, for example "Error: Not found (404)".
        /// </summary>
        public override string LogString => $"Error: {Message} ({Code})";
    }

    /// <summary>
    /// A lot of add to chat actions can fail for a few specific reasons
    /// ECAPI will return an im_error_code in each of those cases, and the
    /// rest of the CyviVex.Client can check that code
    ///
    /// Server: public enum RAPIImAddToGroupError
    /// </summary>
    public class ImErrorCodeResponse : LogDifferently
    {
        /// <summary>
        /// When the key is absent, Code stays at the enum's default value.
        /// </summary>
        [JsonProperty("im_error_code")] public Enums.ECAPIAddToGroupError Code { get; set; }

        public override string LogString => $"im_error: {Code}";
    }
}
