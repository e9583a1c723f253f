/*
 * Defines the JSON shapes for a contact number and for conversation members. ImMemberBase holds
 * the fields shared by members, and ImMember overrides Name and Flags to bind them as required
 * keys and adds read position, avatar, presence and organisation data. IsAdmin and IsSelf are
 * computed from Flags at read time, so they follow whatever flags were deserialized. LogString on
 * members logs only the index and user uid.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using CyviVex.ECAPI.Converters;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Only "type" and "display_number" are required; a missing "number" or "label" leaves those
    /// strings null.
    /// </summary>
    public class ECAPINumber
    {
        [JsonProperty("type", Required = Required.Always)]
        public NumberType Type { get; set; }
        [DontLogThis]
        [JsonProperty("number")]
        public string Number { get; set; }
        [JsonProperty("evsip_type")]
        public int EvsipType { get; set; }
        [JsonProperty("contact_id")]
        public uint ContactId { get; set; }
        [JsonProperty("contact_type")]
        public ContactType ContactType { get; set; }
        [DontLogThis]
        [JsonProperty("label")]
        public string Label { get; set; }
        [DontLogThis]
        [JsonProperty("display_number", Required = Required.Always)]
        public string DisplayNumber { get; set; }
        [JsonProperty("convid")]
        public string ConversationId { get; set; }
        [JsonProperty("member_index")]
        public uint MemberIndex { get; set; }
        [JsonProperty("conference")]
        public bool Conference { get; set; }
    }

    /// <summary>
    /// Unlike ImMember, this base requires only "index", so a member payload with no name or flags
    /// still deserializes here.
    /// </summary>
    public class ImMemberBase: LogDifferently
    {
        [JsonProperty("index", Required = Required.Always)]
        public int Index { get; set; }

        /// <summary>
        /// Virtual so ImMember can rebind "name" with Required.Always.
        /// </summary>
        [JsonProperty("name")]
        public virtual string Name { get; set; }

        [JsonProperty("user_uid")]
        public string UserUid { get; set; }

        [JsonProperty("numbers")]
        public List<ECAPINumber> Numbers { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("is_cyvivex_verified")]
        public bool IsVerified { get; set; }

        [JsonProperty("display_address")]
        public string DisplayAddress { get; set; }

        [JsonProperty("change_seq")]
        public int ChangeSeq { get; set; }

        [JsonProperty("from_another_org")]
        public bool FromAnotherOrg { get; set; }

        /// <summary>
        /// Carries no JsonProperty here, so Json.NET binds it by its property name; ImMember
        /// overrides it to bind "flags" as a required key.
        /// </summary>
        public virtual ImMemberFlags Flags { get; set; }

        public bool IsAdmin
        { 
            // Tests for any bit of Admin within Flags; with Flags set to Admin | Self both IsAdmin
            // and IsSelf return true.
            get { return (Flags & Enums.ImMemberFlags.Admin) != 0; }
        }

        public bool IsSelf
        {
            get { return (Flags & Enums.ImMemberFlags.Self) != 0; }
        }

        public override string LogString
        {
            get
            {
                // With index 2 and uid "u1" this logs "index: 2, user_uid: u1", leaving name,
                // email and numbers out.
                return string.Format("index: {0}, user_uid: {1}", Index, UserUid);
            }
        }
    }
    public class ImMember: ImMemberBase
    {
        [JsonProperty("name", Required = Required.Always)]
        public override string Name { get; set; }

        [JsonProperty("read_index")]
        public int ReadIndex { get; set; }

        [JsonProperty("avatar", Required = Required.Always)]
        public ImAvatar Avatar { get; set; }

        [JsonProperty("flags", Required = Required.Always)]
        public override ImMemberFlags Flags { get; set; }

        [JsonProperty("im_presence")]
        public ECAPIImPresence Presence { get; set; }

        [JsonProperty("dnd_end_time")]
        public long DNDEndTime { get; set; }

        [JsonProperty("last_active_im")]
        public long LastActive { get; set; }

        [JsonProperty("org_uid")]
        public string OrgUid { get; set; }

        [JsonProperty("org_name")]
        public string OrgName { get; set; }

        /// <summary>
        /// Nullable, so an absent or null "federation" stays null instead of taking the enum's
        /// first value, keeping absence distinguishable.
        /// </summary>
        [JsonProperty("federation")]
        public ImFederationState? Federated { get; set; }

        /// <summary>
        /// Nullable for the same reason: no "added_by_index" gives null rather than 0, which would
        /// otherwise read as a real index.
        /// </summary>
        [JsonProperty("added_by_index")]
        public int? AddedByIndex { get; set; }
    }
}
