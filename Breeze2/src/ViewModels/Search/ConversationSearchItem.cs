/*
 * Wraps a conversation result from the search API as a bindable list row, exposing its fields and
 * deriving the text and badge the search list shows. Subtitle and Lozenge both depend on
 * SearchType. Assigning it raises change notifications and recomputes the lozenge, so a row shows
 * no lozenge until its search type is set to something other than its current value. Preview text
 * comes from OmniPreviewText or PreviewText, and both fall back to RenderPreview, which turns the
 * latest message into one localised line according to its message type. Accept hands the item to a
 * dispatcher's conversation overload.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Breeze2.Controller;
using Breeze2.Support;
using Breeze2.Utils;
using Breeze2.ViewModels.Chat;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Search
{
    public class ConversationSearchItem : SearchItem
    {
        /// <summary>
        /// Source record. Each pass-through property reads it live, while Title and Description are
        /// copied once, sanitised, in the constructor.
        /// </summary>
        private readonly CyviVex.ECAPI.ConversationSearchItem _conversation;

        /// <summary>
        /// Backing store for this class's SearchType override; the base class keeps a separate
        /// field that this override never writes.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private ECAPISearchType _searchType;

        /// <summary>
        /// The base index is read from the source record, so a null conversation throws before any
        /// field is set.
        /// </summary>
        public ConversationSearchItem(CyviVex.ECAPI.ConversationSearchItem conversation) : base(conversation.Index)
        {
            _conversation = conversation;
            AvatarViewModel = AvatarController.Get(_conversation.Avatar);
            Title = _conversation.Title.Sanitise();
            Description = _conversation.Description.Sanitise();
        }

        public override String Title { get; }

        /// <summary>
        /// Declared without override, so it hides SearchItem.Typing: code holding the row as a
        /// SearchItem reads the base value false, and only a ConversationSearchItem reference sees
        /// the live typing count.
        /// </summary>
        public Boolean Typing
        {
            get { return _conversation.TypingCount > 0; }
        }

        public ImConversationType Type
        {
            get { return _conversation.Type; }
        }

        public ImConversationFlags Flags
        {
            get { return _conversation.Flags; }
        }

        public ImMemberFlags MemberFlags
        {
            get { return _conversation.MemberFlags; }
        }

        public Boolean IsMember
        {
            get { return _conversation.IsMember; }
        }

        public String Description { get; }

        /// <summary>
        /// In the contacts-and-cross-org search the row shows the email address; every other search
        /// type shows OmniPreviewText instead.
        /// </summary>
        public override String Subtitle
        {
            get
            {
                switch (SearchType)
                {
                    case ECAPISearchType.IMableContactsAndCrossOrgHint:
                        return _conversation.EmailAddress;
                    default:
                        return OmniPreviewText;
                }
            }
        }

        public String EmailAddress
        {
            get { return _conversation.EmailAddress; }
        }

        public String UserUid
        {
            get { return _conversation.UserUid; }
        }

        public Boolean FromAnotherOrg
        {
            get { return _conversation.FromAnotherOrg; }
        }

        /// <summary>
        /// True when the SentInvite bit is set in Flags, whatever other bits are present.
        /// </summary>
        public Boolean InviteSent
        {
            get { return Flags.HasFlag(ImConversationFlags.SentInvite); }
        }

        public String Preferred
        {
            get { return _conversation.EmailAddress; }
        }

        /// <summary>
        /// Assigning the current value returns early, so no notifications fire and the lozenge is
        /// not recomputed.
        /// </summary>
        public override ECAPISearchType SearchType
        {
            get { return _searchType; }
            set
            {
                if (_searchType == value) return;
                _searchType = value;
                // Subtitle is raised because its switch reads SearchType, and OnSearchTypeChanged
                // runs before the SearchType notification so listeners already see the new
                // lozenge.
                Changed("Subtitle");
                OnSearchTypeChanged();
                Changed("SearchType");
            }
        }

        /// <summary>
        /// Chooses the badge per search type. Contacts-and-cross-org prefers Member over External,
        /// Groups shows only Member, Omni shows only Archived, Callable shows only External, and
        /// any other type clears it. For example, a non-member from another org in the contacts
        /// search gets External.
        /// </summary>
        public void OnSearchTypeChanged()
        {
            if (SearchType == ECAPISearchType.IMableContactsAndCrossOrgHint)
            {
                Lozenge = IsMember ? SearchLozenge.Member : (FromAnotherOrg ? SearchLozenge.External : SearchLozenge.None);
            }
            else if (SearchType == ECAPISearchType.Groups)
            {
                Lozenge = IsMember ? SearchLozenge.Member : SearchLozenge.None;
            }
            else if (SearchType == ECAPISearchType.Omni)
            {
                Lozenge = Archived ? SearchLozenge.Archived : SearchLozenge.None;
            }
            else if (SearchType == ECAPISearchType.Callable)
            {
                Lozenge = FromAnotherOrg ? SearchLozenge.External : SearchLozenge.None;
            }
            else
            {
                Lozenge = SearchLozenge.None;
            }
        }

        /// <summary>
        /// Tests the Archived bit of the member flags; OmniDispatcher uses this to open the chat in
        /// the archived view.
        /// </summary>
        public override Boolean Archived
        {
            get { return (_conversation.MemberFlags & ImMemberFlags.Archived) != 0; }
        }

        /// <summary>
        /// Builds the details for adding this user to the given conversation; DisplayName takes the
        /// conversation's raw title, not the sanitised Title property.
        /// </summary>
        public AddXOrgGroupMemberDetails AsDetails(String convId)
        {
            return new AddXOrgGroupMemberDetails
            {
                ConversationId = convId,
                UserUid = UserUid,
                EmailAddress = _conversation.EmailAddress,
                DisplayName = _conversation.Title,
                OrgName = _conversation.OrgName
            };
        }

        private String AppendExternal(String name)
        {
            return this.L10niseDirectly("messages_name_userExternal_append", name);
        }

        /// <summary>
        /// Groups show their description, or else a member count: one active member gives the
        /// singular text, and any other count, including zero, gives the plural text with the
        /// number. Other conversations with no preview show the email address, otherwise the
        /// rendered last message.
        /// </summary>
        public String OmniPreviewText
        {
            get
            {
                if (Type == ImConversationType.Group)
                {
                    if (!String.IsNullOrEmpty(Description))
                    {
                        return Description;
                    }
                    else if (_conversation.ActiveMemberCount == 1)
                    {
                        return this.L10niseDirectly("searchResults_group_members_1");
                    }
                    else
                    {
                        return this.L10niseDirectly("searchResults_group_members_n", _conversation.ActiveMemberCount);
                    }
                }
                else if (_conversation.Preview == null)
                {
                    return _conversation.EmailAddress;
                }
                else
                {
                    return RenderPreview(_conversation.Preview);
                }
            }
        }

        /// <summary>
        /// Typing takes priority over the last message: a duologue gets a plain typing text, a
        /// group with one typer names them, and two or more show the count. With no preview, a
        /// duologue gets the short start text, a conversation whose member flags lack Active gets
        /// the not-member text, and anything else gets an empty string.
        /// </summary>
        public String PreviewText
        {
            get
            {
                int typingCount = _conversation.TypingCount;

                if (typingCount > 0)
                {
                    if (_conversation.Type == ImConversationType.Duologue)
                    {
                        return this.L10niseDirectly("presence_typing");
                    }
                    else if (typingCount == 1)
                    {
                        var name = _conversation.TypingFirstName.Sanitise();
                        return this.L10niseDirectly("presence_typing_named", name);
                    }

                    return this.L10niseDirectly("presence_typing_n", typingCount);
                }

                MessagePreview messagePreview = _conversation.Preview;
                if (messagePreview == null)
                {
                    if (_conversation.Type == ImConversationType.Duologue)
                    {
                        return this.L10niseDirectly("messages_interst_duologue_start_short");
                    }
                    else if ((_conversation.MemberFlags & ImMemberFlags.Active) == 0)
                    {
                        return this.L10niseDirectly("messages_notMember_preview");
                    }
                    else
                    {
                        return "";
                    }
                }

                return RenderPreview(messagePreview);
            }
        }

        /// <summary>
        /// Keeps only the first line and adds an ellipsis if a line break was present; null or
        /// empty input gives an empty string.
        /// </summary>
        private String CleanUpString(String s)
        {
            if (String.IsNullOrEmpty(s))
            {
                return String.Empty;
            }
            // Splitting on CR and LF separately turns "Hi", CR, LF, "there" into three parts,
            // which still gives "Hi…"; text that merely ends in a line break also gets the
            // ellipsis.
            var lines = s.Split(new char[] {'\r', '\n'});
            var clean = lines[0];
            if (lines.Length > 1)
            {
                clean += "…";
            }
            return clean;
        }

        /// <summary>
        /// Produces one localised preview line per message type. A null message or a Dummy one
        /// gives an empty string, and any type not listed below gives the unsupported-message text.
        /// </summary>
        private String RenderPreview(MessagePreview p)
        {
            if (p.Message == null)
            {
                return "";
            }

            switch (p.Message.Type)
            {
                case ImMessageType.Dummy:
                    return "";
                case ImMessageType.String:
                case ImMessageType.Attachment:
                    {
                        // String and Attachment messages are both read through PlaintextMessage
                        // for their text and Origin; the attachment check below only wraps that
                        // text in attachment wording.
                        PlaintextMessage msg = p.Message as PlaintextMessage;
                        String str = CleanUpString(msg.String);
                        AttachmentMessage att;
                        if (p.Message.Type == ImMessageType.Attachment && (att = p.Message as AttachmentMessage) != null)
                        {
                            // A MIME type starting with "image" gives the image wording; a null or
                            // any other MIME type falls through to the file wording.
                            if (att.MimeType?.StartsWith("image") ?? false)
                            {
                                str = this.L10niseDirectly("messages_interst_attachment_image_short", str);
                            }
                            else
                            {
                                str = this.L10niseDirectly("messages_interst_attachment_file_short", str);
                            }
                        }
                        // The sender is found by matching the message Origin to a member Index; no
                        // match leaves the name null.
                        ImMemberBase imMemberBase = p.MemberList.FirstOrDefault(mbr => mbr.Index == msg.Origin);
                        String name = imMemberBase?.Name;
                        name = name.Sanitise();
                        if (imMemberBase?.FromAnotherOrg == true)
                        {
                            name = AppendExternal(name);
                        }
                        // In a duologue a named sender is implied, so the bare text is returned.
                        // With no name the you-sent wording is used, otherwise the name-prefixed
                        // wording.
                        if (_conversation.Type == ImConversationType.Duologue && !String.IsNullOrEmpty(name))
                        {
                            return str;
                        }
                        if (String.IsNullOrEmpty(name))
                        {
                            return this.L10niseDirectly("messages_sent_preview_you", str);
                        }
                        return this.L10niseDirectly("messages_sent_preview", name, str);
                    }
                // Only the subject member is looked up here; the message's subject, object and
                // original target values go to the renderer alongside it.
                case ImMessageType.Call:
                    {
                        CallInterstitialMessage callInterstitial = p.Message as CallInterstitialMessage;
                        ImMemberBase imMemberBase = p.MemberList.FirstOrDefault(mbr => callInterstitial.SubjectId == mbr.Index);
                        var sub = callInterstitial.Subject;
                        var obj = callInterstitial.Object;
                        var orig = callInterstitial.OriginalTarget;
                        return InterstitialRenderer.RenderPreview(callInterstitial, imMemberBase, sub, obj, orig);
                    }
                case ImMessageType.DuologueStart:
                    return this.L10niseDirectly("messages_interst_duologue_start_short");
                // These membership and conversation-change events share one renderer call, with
                // subject and object members looked up by index; either may be null when no member
                // matches.
                case ImMessageType.MemberAdded:
                case ImMessageType.MemberRemoved:
                case ImMessageType.ConversationCommitted:
                case ImMessageType.ConversationCommittedOld:
                case ImMessageType.TitleChanged:
                case ImMessageType.AvatarChanged:
                case ImMessageType.NewUserJoinedOrg:
                case ImMessageType.MemberJoined:
                case ImMessageType.MemberLeft:
                case ImMessageType.MeetNow:
                case ImMessageType.MakingPublic:
                case ImMessageType.MakingPrivate:
                case ImMessageType.GuestSignedIn:
                case ImMessageType.AlreadySignedUp:
                    {
                        MemberInterstitialMessage memberInterstitial = p.Message as MemberInterstitialMessage;
                        ImMemberBase subjectMember = p.MemberList.FirstOrDefault(mbr => memberInterstitial.SubjectId == mbr.Index);
                        ImMemberBase objectMember = p.MemberList.FirstOrDefault(mbr => memberInterstitial.ObjectId == mbr.Index);
                        return InterstitialRenderer.RenderPreview(memberInterstitial, subjectMember, objectMember);
                    }
                case ImMessageType.MakingAdminOnlyBroadcast:
                    return this.L10niseDirectly("messages_interst_groupBroadcastOn_short");

                case ImMessageType.RemovingAdminOnlyBroadcast:
                    return this.L10niseDirectly("messages_interst_groupBroadcastOff_short");
            }
            return this.L10niseDirectly("messages_interst_unsupportedMessage");

        }

        public Int32 UnreadCount
        {
            get { return _conversation.UnreadMessages; }
        }

        public override ECAPIImPresence ImPresence
        {
            get { return _conversation.ImPresence; }
        }

        public String Id
        {
            get { return _conversation.Id; }
        }

        /// <summary>
        /// The stored value is a timestamp, converted to DateTime by FromTimestamp on each read.
        /// </summary>
        public DateTime LastActivity
        {
            get { return _conversation.LastActivity.FromTimestamp(); }
        }

        /// <summary>
        /// Double dispatch: the static type of this selects the dispatcher's ConversationSearchItem
        /// overload.
        /// </summary>
        public override void Accept(SearchItemDispatcher dispatcher)
        {
            dispatcher.Dispatch(this);
        }

        /// <summary>
        /// Raises LastActivity so bindings re-read and reformat the time; nothing is fetched.
        /// </summary>
        public override void Refresh()
        {
            Changed("LastActivity");
        }
    }
}
