/*
 * Suggested-contact data read from JSON with Newtonsoft.Json. A SuggestedContacts payload holds a
 * list of SuggestedContact entries and an algorithm string, and its LogString gives a one-line
 * summary without names or email addresses.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Serilog.Core;
using Serilog.Events;
using CyviVex.ECAPI.Converters;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI {
    public class SuggestedContact {
        [DontLogThis]
        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [DontLogThis]
        [JsonProperty("last_name")]
        public string LastName { get; set; }
        
        /// <summary>
        /// Required.Always makes deserialization fail when email is absent or null, while first and
        /// last name may be missing and then stay null.
        /// </summary>
        [DontLogThis]
        [JsonProperty("email", Required = Required.Always)]
        public string Email { get; set; }
        [JsonProperty("avatar", Required = Required.Always)]
        public ImAvatar Avatar { get; set; }
    }

    public class SuggestedContacts : ILogDifferently {
        [JsonProperty("contacts", Required = Required.Always)]
        public List<SuggestedContact> Contacts { get; set; }
        
        [JsonProperty("algorithm", Required = Required.Always)]
        public string Algorithm { get; set; }

        /// <summary>
        /// A null Contacts list counts as zero: three contacts with algorithm "abc" log as 3
        /// contacts, alg 'abc', and a null list logs as 0 contacts.
        /// </summary>
        public string LogString => $"{(Contacts?.Count ?? 0)} contacts, alg '{Algorithm}'";
    }

}
