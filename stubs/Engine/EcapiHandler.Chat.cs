// Part of the stand-in for the calling engine (CyviVexc.exe): chat. There is no chat service
// behind it: conversations, their members and messages live in this engine, so what is sent,
// created or changed here is what the app reads back. The people one can chat with are the ones
// met in this engine: teammates invited at sign-up and people added by address or number. A person
// is from another organisation when they were not invited at sign-up and their e-mail domain (which
// stands for their organisation's name) is not the account's. An address that a 1:1 chat is opened
// with and that nobody met has is a person without an account: that chat can only invite them,
// until they ring or write (on standard input).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace CyviVex.Engine
{
    public partial class EcapiHandler
    {
        private class Chat
        {
            public ConversationDetails Detail;
            public readonly List<ImMember> Members = new List<ImMember>();
            public readonly List<ImMessage> Messages = new List<ImMessage>();
            public long LastActivity;
            public bool Committed;
            public bool Super;
            public ImMember Self => Members[0];
            public ImMember Other => Detail.Type == ImConversationType.Duologue ? Members[1] : null;
        }

        private readonly List<Chat> _chats = new List<Chat>();
        private readonly List<ImMember> _people = new List<ImMember>();
        private readonly HashSet<string> _withoutAccount = new HashSet<string>();
        private readonly Dictionary<string, string> _avatars = new Dictionary<string, string>();
        private static readonly SearchesWriter SearchNames = new SearchesWriter();
        private ImMember _self;
        private int _nextId;

        private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        private static ImAvatar Avatar(ContactEntityType type, string target, string name)
        {
            var initials = string.Concat(name.Split(new[] { ' ', '@', '.' }, StringSplitOptions.RemoveEmptyEntries)
                .Take(2).Select(w => char.ToUpperInvariant(w[0])));
            return new ImAvatar { Type = type, TargetId = target, Initials = initials, Colour = (uint)target.GetHashCode() & 0xffffff };
        }

        /// <summary>
        /// The person with this address, met now if not before.
        /// </summary>
        private ImMember Person(ECAPINumber address, string name = null)
        {
            var person = Met(address);
            if (person == null)
            {
                var uid = "user-" + ++_nextId;
                var email = address.Type == NumberType.Email ? address.Number : null;
                name = string.IsNullOrEmpty(name) ? (email?.Split('@')[0] ?? address.DisplayNumber ?? address.Number) : name;
                var otherOrg = email != null && _profile != null && !_profile.Invited.Contains(email)
                               && !string.Equals(Domain(email), Domain(_state.Provisioning.Username), StringComparison.OrdinalIgnoreCase);
                person = new ImMember
                {
                    Name = name,
                    UserUid = uid,
                    Email = email,
                    DisplayAddress = address.DisplayNumber ?? address.Number,
                    Numbers = new List<ECAPINumber> { new ECAPINumber { Type = address.Type, Number = address.Number, DisplayNumber = address.DisplayNumber ?? address.Number } },
                    Avatar = Avatar(ContactEntityType.User, uid, name),
                    Flags = ImMemberFlags.Active | ImMemberFlags.Enabled,
                    Presence = ECAPIImPresence.Unknown,
                    FromAnotherOrg = otherOrg,
                    OrgName = otherOrg ? Domain(email) : null,
                };
                _people.Add(person);
                _state.SuggestedContacts.ChangeSeq++;
                Changed(_state.SuggestedContacts);
            }
            return person;
        }

        private ImMember Met(ECAPINumber address) =>
            _people.FirstOrDefault(p => p.Numbers.Any(n => string.Equals(n.Number, address.Number, StringComparison.OrdinalIgnoreCase)));

        private static string Domain(string email) => email.Substring(email.IndexOf('@') + 1);

        private bool WithoutAccount(ImMember person) => person != null && _withoutAccount.Contains(person.UserUid);

        private ImMember PersonByUid(string uid) =>
            _people.FirstOrDefault(p => p.UserUid == uid)
            ?? throw new EcapiException(ImResponseErrorCode.UserNotFound, $"No user {uid}");

        /// <summary>
        /// A person's numbers as the app shows them beside the e-mail address: without it.
        /// </summary>
        private static List<ECAPINumber> NumbersBesideEmail(ImMember person) =>
            person.Numbers.Where(n => n.Number != person.Email).ToList();

        private static ImMember AsMember(ImMember person, int index, ImMemberFlags flags) => new ImMember
        {
            Index = index,
            Name = person.Name,
            UserUid = person.UserUid,
            Email = person.Email,
            DisplayAddress = person.DisplayAddress,
            Numbers = NumbersBesideEmail(person),
            Avatar = person.Avatar,
            Presence = person.Presence,
            FromAnotherOrg = person.FromAnotherOrg,
            OrgName = person.OrgName,
            Flags = flags,
        };

        private Chat NewChat(ImConversationType type, string title)
        {
            var id = "conv-" + ++_nextId;
            var chat = new Chat
            {
                Detail = new ConversationDetails
                {
                    Id = id,
                    Type = type,
                    Title = title,
                    Description = "",
                    Flags = ImConversationFlags.Visible,
                    Avatar = Avatar(type == ImConversationType.Group ? ContactEntityType.ImGroup : ContactEntityType.User, id, title == "" ? "#" : title),
                    Typing = new List<int>(),
                },
                LastActivity = Now(),
            };
            var selfFlags = ImMemberFlags.Self | ImMemberFlags.Active | ImMemberFlags.Enabled;
            chat.Members.Add(AsMember(SignedInUser, 0, type == ImConversationType.Group ? selfFlags | ImMemberFlags.Admin | ImMemberFlags.Creator : selfFlags));
            _chats.Add(chat);
            return chat;
        }

        private ImMember SignedInUser => _self ?? throw new EcapiException(EngineError.WrongPage, "Not signed in");

        private Chat ChatById(string id) =>
            _chats.FirstOrDefault(c => c.Detail.Id == id)
            ?? throw new EcapiException(ImResponseErrorCode.ConversationGone, $"No conversation {id}");

        private static bool Has(ImMember member, ImMemberFlags flag) => (member.Flags & flag) != 0;

        private static bool Has(Chat chat, ImConversationFlags flag) => (chat.Detail.Flags & flag) != 0;

        private static void Set(ImMember member, ImMemberFlags flag, bool on) =>
            member.Flags = on ? member.Flags | flag : member.Flags & ~flag;

        private static void Set(Chat chat, ImConversationFlags flag, bool on) =>
            chat.Detail.Flags = on ? chat.Detail.Flags | flag : chat.Detail.Flags & ~flag;

        private Chat Duologue(ImMember person, bool hidden)
        {
            var chat = _chats.FirstOrDefault(c => c.Other?.UserUid == person.UserUid);
            if (chat == null)
            {
                chat = NewChat(ImConversationType.Duologue, person.Name);
                chat.Committed = true;
                chat.Members.Add(AsMember(person, 1, ImMemberFlags.Active | ImMemberFlags.Enabled));
                chat.Detail.Avatar = person.Avatar;
                Set(chat, ImConversationFlags.Hidden, hidden);
                AddMessage(chat, new DuologueStartMessage { Type = ImMessageType.DuologueStart, ObjectId = 1 });
            }
            else if (!hidden && Has(chat, ImConversationFlags.Hidden))
            {
                Set(chat, ImConversationFlags.Hidden, false);
                ChatChanged(chat);
            }
            return chat;
        }

        private int UnreadCount(Chat chat) => chat.Messages.Count(m => m.Index > chat.Self.ReadIndex && m is PlaintextMessage p && p.Origin != 0);

        private bool Unread(Chat chat) => Has(chat.Self, ImMemberFlags.Unread) || UnreadCount(chat) > 0;

        /// <summary>
        /// The conversations of a canned search, most recent first.
        /// </summary>
        private List<Chat> Listed(ImCannedSearchType type)
        {
            var shown = _chats.Where(c => c.Committed && !Has(c, ImConversationFlags.Hidden))
                .OrderByDescending(c => c.LastActivity).ToList();
            bool Archived(Chat c) => Has(c.Self, ImMemberFlags.Archived);
            bool Blocked(Chat c) => Has(c.Self, ImMemberFlags.BlockedOther);
            bool Favourite(Chat c) => Has(c, ImConversationFlags.Favourite);
            switch (type)
            {
                case ImCannedSearchType.All: return shown.Where(c => !Archived(c) && !Blocked(c)).ToList();
                case ImCannedSearchType.Favourites: return shown.Where(c => !Archived(c) && !Blocked(c) && Favourite(c)).ToList();
                case ImCannedSearchType.NonFavourites: return shown.Where(c => !Archived(c) && !Blocked(c) && !Favourite(c)).ToList();
                case ImCannedSearchType.Archived: return shown.Where(c => Archived(c) && !Blocked(c)).ToList();
                case ImCannedSearchType.Blocked: return shown.Where(Blocked).ToList();
                default: return new List<Chat>();
            }
        }

        /// <summary>
        /// Publishes a change to one conversation: its change sequence, the conversation list and
        /// every canned search move on.
        /// </summary>
        private void ChatChanged(Chat chat)
        {
            chat.Detail.ChangeSeq = _state.Counter + 1;
            ChatsChanged();
        }

        /// <summary>
        /// A subscribed ("super") conversation is one the app has in view.
        /// </summary>
        private void Superscribe(string convId, bool super)
        {
            ChatById(convId).Super = super;
            ChatsChanged();
        }

        private void ChatsChanged()
        {
            var im = _state.Im;
            im.SearchSequence = _state.Counter + 1;
            im.Conversations = _chats.Select(c => new ConversationState { Id = c.Detail.Id, Super = c.Super, Type = c.Detail.Type, ChangeSeq = c.Detail.ChangeSeq }).ToList();
            foreach (var kv in im.Searches)
            {
                kv.Value.SearchSequence = im.SearchSequence;
                if (kv.Key == ImCannedSearchType.RecentCalls)
                {
                    kv.Value.TotalEntries = _recentCalls.Count;
                    kv.Value.BadgeCount = _missedCalls;
                }
                else
                {
                    var listed = Listed(kv.Key);
                    kv.Value.TotalEntries = listed.Count;
                    kv.Value.BadgeCount = listed.Count(Unread);
                }
            }
            _state.Notifications.ChangeSeq = im.SearchSequence;
            Changed(im, _state.Notifications);
        }

        private void AddMessage(Chat chat, ImMessage message)
        {
            message.Index = chat.Messages.Count;
            message.Timestamp = chat.LastActivity = Now();
            chat.Messages.Add(message);
            chat.Self.ReadIndex = message.Index;
            ChatChanged(chat);
        }

        private void Interstitial(Chat chat, ImMessageType type, int subject, int? obj = null)
        {
            if (chat.Committed)
            {
                AddMessage(chat, new MemberInterstitialMessage { Type = type, SubjectId = subject, ObjectId = obj, Title = chat.Detail.Title });
            }
        }

        private void RequireAllowed(Chat chat, ImPermittedActions action)
        {
            if ((Permitted(chat) & action) == 0)
            {
                throw new EcapiException(Has(chat.Self, ImMemberFlags.BlockedOther) ? ImResponseErrorCode.BlockedByMember : ImResponseErrorCode.UserNotMemberOfConversation,
                    $"{action} is not allowed in {chat.Detail.Id}");
            }
        }

        private ImPermittedActions Permitted(Chat chat)
        {
            var self = chat.Self;
            var member = Has(self, ImMemberFlags.Active);
            var admin = member && Has(self, ImMemberFlags.Admin);
            var blocked = Has(self, ImMemberFlags.BlockedOther);
            var inviteable = WithoutAccount(chat.Other);
            var p = ImPermittedActions.Subscribe | ImPermittedActions.Unsubscribe | ImPermittedActions.MuteConversation
                    | ImPermittedActions.UnmuteConversation | ImPermittedActions.Archive | ImPermittedActions.Unarchive
                    | ImPermittedActions.MarkAsUnread | ImPermittedActions.MarkAsRead | ImPermittedActions.AttachmentDownload;
            if (member && !blocked && !inviteable && (admin || !Has(chat, ImConversationFlags.AdminOnlyBroadcast)))
            {
                p |= ImPermittedActions.SendMessage | ImPermittedActions.SendAttachmentMessage | ImPermittedActions.AttachmentUpload
                     | ImPermittedActions.AttachmentUploadReservation | ImPermittedActions.AttachmentAbort | ImPermittedActions.MeetNow;
            }
            if (chat.Detail.Type == ImConversationType.Duologue)
            {
                return p | (blocked ? ImPermittedActions.UnblockConversation : ImPermittedActions.BlockConversation)
                         | (inviteable ? ImPermittedActions.Invite : 0);
            }
            if (member)
            {
                p |= ImPermittedActions.LeaveConversation | ImPermittedActions.AddMemberByUid | ImPermittedActions.AddMemberByEmail
                     | ImPermittedActions.SetTitle | ImPermittedActions.SetDescription | ImPermittedActions.AvatarUpload;
            }
            if (admin)
            {
                p |= ImPermittedActions.RemoveMember | ImPermittedActions.PromoteMember | ImPermittedActions.DemoteMember
                     | (Has(chat, ImConversationFlags.Public) ? ImPermittedActions.MakePrivate : ImPermittedActions.MakePublic)
                     | (Has(chat, ImConversationFlags.AdminOnlyBroadcast) ? ImPermittedActions.RemoveAdminOnlyBroadcast : ImPermittedActions.MakeAdminOnlyBroadcast);
            }
            if (!chat.Committed)
            {
                p |= ImPermittedActions.CommitConversation;
            }
            if (!member && Has(chat, ImConversationFlags.Public))
            {
                p |= ImPermittedActions.JoinConversation;
            }
            if (Has(self, ImMemberFlags.PendingAcceptance))
            {
                p |= ImPermittedActions.AcceptAddition | ImPermittedActions.RejectAddition;
            }
            return p;
        }

        private ConversationDetails Details(Chat chat)
        {
            var d = chat.Detail;
            d.Self = chat.Self;
            d.SelfIndex = chat.Self.Index;
            d.Other = chat.Other;
            d.MemberFlags = chat.Self.Flags;
            d.PermittedActions = Permitted(chat);
            d.CanForwardTo = (d.PermittedActions & ImPermittedActions.SendMessage) != 0;
            var self = chat.Self;
            d.DisabledReason = Has(self, ImMemberFlags.BlockedOther) ? ECAPIConversationDisabledReason.YouBlockedThem
                : Has(self, ImMemberFlags.PendingAcceptance) ? ECAPIConversationDisabledReason.PendingGroupAcceptance
                : !Has(self, ImMemberFlags.Active) ? ECAPIConversationDisabledReason.Inactive
                : WithoutAccount(chat.Other) ? ECAPIConversationDisabledReason.Inviteable
                : ECAPIConversationDisabledReason.None;
            d.Messages = new ImDetailMessages { Start = 0, Count = chat.Messages.Count };
            return d;
        }

        private ConversationSearchItem ChatItem(Chat chat, int index)
        {
            var last = chat.Messages.LastOrDefault();
            return new ConversationSearchItem
            {
                Index = index,
                ResultType = ContactType.ImConversation,
                Id = chat.Detail.Id,
                Type = chat.Detail.Type,
                Title = chat.Detail.Title,
                DisplayName = chat.Detail.Title,
                Description = chat.Detail.Description,
                UnreadMessages = UnreadCount(chat),
                Flags = chat.Detail.Flags,
                MemberFlags = chat.Self.Flags,
                LastActivity = chat.LastActivity,
                Avatar = chat.Detail.Avatar,
                UserUid = WithoutAccount(chat.Other) ? null : chat.Other?.UserUid,
                EmailAddress = chat.Other?.Email,
                FromAnotherOrg = chat.Other?.FromAnotherOrg == true,
                OrgName = chat.Other?.OrgName,
                ImPresence = chat.Other?.Presence ?? ECAPIImPresence.Unknown,
                ActiveMemberCount = chat.Members.Count(m => Has(m, ImMemberFlags.Active)),
                IsMember = Has(chat.Self, ImMemberFlags.Active),
                Preview = last == null ? null : new MessagePreview
                {
                    Message = last,
                    MemberList = chat.Members.Cast<ImMemberBase>().ToList(),
                },
            };
        }

        private ContactSearchItem PersonItem(ImMember person, int index, string convId)
        {
            var names = person.Name.Split(new[] { ' ' }, 2);
            return new ContactSearchItem
            {
                Index = index,
                ResultType = ContactType.Global,
                MatchMask = ContactMatchReason.Name,
                Id = long.Parse(person.UserUid.Substring("user-".Length)),
                FirstName = names[0],
                LastName = names.Length > 1 ? names[1] : "",
                BoldName = person.Name,
                DisplayName = person.Name,
                Numbers = person.Numbers,
                Email = person.Email,
                UserUid = person.UserUid,
                Avatar = person.Avatar,
                Presence = person.Presence,
                ImCapable = true,
                IsMember = convId != null && _chats.FirstOrDefault(c => c.Detail.Id == convId)?.Members
                    .Any(m => m.UserUid == person.UserUid && Has(m, ImMemberFlags.Active)) == true,
                DuologueId = _chats.FirstOrDefault(c => c.Other?.UserUid == person.UserUid)?.Detail.Id,
            };
        }

        /// <summary>
        /// The text as an address to chat with or call, when it looks like an e-mail address or a
        /// phone number.
        /// </summary>
        private static ECAPINumber Address(string text)
        {
            text = text?.Trim() ?? "";
            if (text.IndexOf('@') > 0)
            {
                return new ECAPINumber { Type = NumberType.Email, Number = text, DisplayNumber = text };
            }
            if (text.Count(char.IsDigit) >= 3 && text.All(ch => char.IsDigit(ch) || "+-() ".IndexOf(ch) >= 0))
            {
                return new ECAPINumber { Type = NumberType.Mobile, Number = new string(text.Where(ch => char.IsDigit(ch) || ch == '+').ToArray()), DisplayNumber = text };
            }
            return null;
        }

        /// <summary>
        /// One page of a directory search over the people met, the conversations and, when the
        /// text is an address and dialHint is given, that address itself: to call it, or (as
        /// DialhintDuologue) to chat with it. People without an account are in no directory; the
        /// DialhintDuologue search lists them, and people of another organisation one has chatted
        /// with, through the 1:1 chat with them.
        /// </summary>
        private SearchResults Search(GenericSearchRequest r, bool people, bool chats, bool groupsOnly, ContactEntityType? dialHint, string convId = null)
        {
            bool Match(string s) => string.IsNullOrEmpty(r.Search) || (s ?? "").IndexOf(r.Search, StringComparison.OrdinalIgnoreCase) >= 0;
            var found = new List<Func<int, SearchItem>>();
            if (chats)
            {
                found.AddRange(_chats.Where(c => c.Committed && Match(c.Detail.Title)
                        && (groupsOnly ? c.Detail.Type == ImConversationType.Group && (Has(c, ImConversationFlags.Public) || Has(c.Self, ImMemberFlags.Active)) : !Has(c.Self, ImMemberFlags.BlockedOther)))
                    .Select(c => (Func<int, SearchItem>)(i => ChatItem(c, i))));
            }
            var crossOrgHint = dialHint == ContactEntityType.DialhintDuologue;
            foreach (var p in _people.Where(p => people && p != _self && (Match(p.Name) || Match(p.Email))))
            {
                var chat = _chats.FirstOrDefault(c => c.Other?.UserUid == p.UserUid);
                if (crossOrgHint && chat != null && (p.FromAnotherOrg || WithoutAccount(p)))
                {
                    found.Add(i => ChatItem(chat, i));
                }
                else if (!WithoutAccount(p))
                {
                    found.Add(i => PersonItem(p, i, convId));
                }
            }
            var typed = dialHint != null ? Address(r.Search) : null;
            var owner = typed == null ? null : Met(typed);
            if (typed != null && (owner == null || WithoutAccount(owner) && !crossOrgHint))
            {
                var hint = dialHint != ContactEntityType.DialhintDuologue && typed.Type != NumberType.Email ? ContactEntityType.DialhintPstn : dialHint.Value;
                found.Add(i => new DialstringSearchItem
                {
                    Index = i,
                    ResultType = ContactType.Dialstring,
                    Number = typed,
                    DisplayName = typed.DisplayNumber,
                    Avatar = Avatar(hint, typed.Number, typed.DisplayNumber),
                });
            }
            return new SearchResults
            {
                ViewSequence = _state.Im.SearchSequence,
                TotalEntries = found.Count,
                Results = found.Select((make, i) => make(i)).Skip(r.Start).Take(r.Count).ToList(),
            };
        }

        private void SetAvatar(string target, string path)
        {
            if (path == null)
            {
                _avatars.Remove(target);
            }
            else
            {
                _avatars[target] = Store(path, "avatars");
            }
            _state.Im.Avatars.ChangeSeq = _state.Counter + 1;
            Changed(_state.Im, _state.Account);
        }

        private AttachmentMessage Attachment(Chat chat, long index) =>
            chat.Messages.ElementAtOrDefault((int)index) as AttachmentMessage
            ?? throw new EcapiException(ImResponseErrorCode.AttachmentIdNotValid, $"No attachment {index} in {chat.Detail.Id}");

        private void SetMemberFlag(string convId, int index, ImMemberFlags flag, bool on, ImMessageType? note = null)
        {
            var chat = ChatById(convId);
            RequireAllowed(chat, on ? ImPermittedActions.PromoteMember : ImPermittedActions.DemoteMember);
            var member = chat.Members.ElementAtOrDefault(index)
                         ?? throw new EcapiException(ImResponseErrorCode.UserNotMemberOfConversation, $"No member {index} in {convId}");
            Set(member, flag, on);
            if (note != null)
            {
                Interstitial(chat, note.Value, index, 0);
            }
            ChatChanged(chat);
        }

        private void SetChatFlag(string convId, ImConversationFlags flag, bool on, ImMessageType? note = null)
        {
            var chat = ChatById(convId);
            Set(chat, flag, on);
            if (note != null)
            {
                Interstitial(chat, note.Value, 0);
            }
            ChatChanged(chat);
        }

        private void SetSelfFlag(string convId, ImMemberFlags flag, bool on)
        {
            var chat = ChatById(convId);
            Set(chat.Self, flag, on);
            ChatChanged(chat);
        }

        private void AddChatActions()
        {
            On<ImCreateGroupRequest>(r => NewChat(ImConversationType.Group, "").Detail.Id);
            On<ImCreateDuologueRequest>(r => Duologue(PersonByUid(r.UserUid), r.StartHidden).Detail.Id);
            On<ImCreateDuologueByAddressRequest>(r =>
            {
                var address = r.Number ?? Address(r.Email) ?? throw new EcapiException(ImResponseErrorCode.UserNotFound, "No address given");
                if (Met(address) == null)
                {
                    _withoutAccount.Add(Person(address).UserUid);
                }
                return Duologue(Person(address), false).Detail.Id;
            });
            Do<ImUnhideConversationRequest>(r => SetChatFlag(r.ConvId, ImConversationFlags.Hidden, false));
            Do<ImCommitRequest>(r =>
            {
                var chat = ChatById(r.ConvId);
                chat.Committed = true;
                Interstitial(chat, ImMessageType.ConversationCommitted, 0);
                ChatChanged(chat);
            });
            Do<ImSetPropertiesRequest>(r =>
            {
                var chat = ChatById(r.ConvId);
                if (r.Title != null && r.Title != chat.Detail.Title)
                {
                    chat.Detail.Title = r.Title;
                    Interstitial(chat, ImMessageType.TitleChanged, 0);
                }
                chat.Detail.Description = r.Description ?? chat.Detail.Description;
                if (r.ReadIndex != null)
                {
                    chat.Self.ReadIndex = r.ReadIndex.Value;
                    Set(chat.Self, ImMemberFlags.Unread, false);
                }
                if (r.Mute != null)
                {
                    Set(chat, ImConversationFlags.Muted, r.Mute.Value);
                    Set(chat.Self, ImMemberFlags.Muted, r.Mute.Value);
                }
                ChatChanged(chat);
            });
            On<ImAddMember>(r =>
            {
                var chat = ChatById(r.ConvId);
                RequireAllowed(chat, ImPermittedActions.AddMemberByUid);
                var person = _people.FirstOrDefault(p => p.UserUid == r.UserUid);
                if (person == null)
                {
                    return new ImErrorCodeResponse { Code = ECAPIAddToGroupError.Generic };
                }
                var member = chat.Members.FirstOrDefault(m => m.UserUid == r.UserUid);
                if (member == null)
                {
                    member = AsMember(person, chat.Members.Count, ImMemberFlags.Empty);
                    chat.Members.Add(member);
                }
                if (!Has(member, ImMemberFlags.Active))
                {
                    member.Flags = ImMemberFlags.Active | ImMemberFlags.Enabled;
                    member.AddedByIndex = 0;
                    Interstitial(chat, ImMessageType.MemberAdded, member.Index, 0);
                    ChatChanged(chat);
                }
                return new ImErrorCodeResponse { Code = ECAPIAddToGroupError.Success };
            });
            Do<ImRemoveMember>(r =>
            {
                var chat = ChatById(r.ConvId);
                RequireAllowed(chat, ImPermittedActions.RemoveMember);
                var member = chat.Members.ElementAtOrDefault(r.Member);
                if (member == null || !Has(member, ImMemberFlags.Active))
                {
                    throw new EcapiException(ImResponseErrorCode.UserNotMemberOfConversation, $"No member {r.Member} in {r.ConvId}");
                }
                member.Flags = ImMemberFlags.Empty;
                Interstitial(chat, ImMessageType.MemberRemoved, r.Member, 0);
                ChatChanged(chat);
            });
            Do<ImPromoteMember>(r => SetMemberFlag(r.ConvId, r.Member, ImMemberFlags.Admin, true));
            Do<ImDemoteMember>(r => SetMemberFlag(r.ConvId, r.Member, ImMemberFlags.Admin, false));
            Do<ImLeaveConversationRequest>(r =>
            {
                var chat = ChatById(r.ConvId);
                RequireAllowed(chat, ImPermittedActions.LeaveConversation);
                Interstitial(chat, ImMessageType.MemberLeft, 0);
                chat.Self.Flags = ImMemberFlags.Self | ImMemberFlags.Enabled;
                ChatChanged(chat);
            });
            Do<ImJoinGroupRequest>(r =>
            {
                var chat = ChatById(r.ConvId);
                RequireAllowed(chat, ImPermittedActions.JoinConversation);
                Set(chat.Self, ImMemberFlags.Active, true);
                Interstitial(chat, ImMessageType.MemberJoined, 0);
            });
            Do<ImAcceptGroupMembershipRequest>(r =>
            {
                var chat = ChatById(r.ConvId);
                RequireAllowed(chat, ImPermittedActions.AcceptAddition);
                Set(chat.Self, ImMemberFlags.PendingAcceptance, false);
                Set(chat.Self, ImMemberFlags.Active, true);
                Interstitial(chat, ImMessageType.MemberJoined, 0);
            });
            Do<ImRejectGroupMembershipRequest>(r =>
            {
                var chat = ChatById(r.ConvId);
                RequireAllowed(chat, ImPermittedActions.RejectAddition);
                chat.Self.Flags = ImMemberFlags.Self | ImMemberFlags.Enabled | ImMemberFlags.Archived;
                ChatChanged(chat);
            });
            Do<ImMakePublicRequest>(r => SetChatFlag(r.ConvId, ImConversationFlags.Public, true, ImMessageType.MakingPublic));
            Do<ImMakePrivateRequest>(r => SetChatFlag(r.ConvId, ImConversationFlags.Public, false, ImMessageType.MakingPrivate));
            Do<ImMakeBroadcastRequest>(r => SetChatFlag(r.ConvId, ImConversationFlags.AdminOnlyBroadcast, true, ImMessageType.MakingAdminOnlyBroadcast));
            Do<ImUnmakeBroadcastRequest>(r => SetChatFlag(r.ConvId, ImConversationFlags.AdminOnlyBroadcast, false, ImMessageType.RemovingAdminOnlyBroadcast));
            Do<ImAddFavourite>(r => SetChatFlag(r.ConvId, ImConversationFlags.Favourite, true));
            Do<ImRemoveFavourite>(r => SetChatFlag(r.ConvId, ImConversationFlags.Favourite, false));
            Do<ImDuologueInviteRequest>(r =>
            {
                RequireAllowed(ChatById(r.ConvId), ImPermittedActions.Invite);
                SetChatFlag(r.ConvId, ImConversationFlags.SentInvite, true);
            });
            Do<ImArchiveConversationRequest>(r => SetSelfFlag(r.ConvId, ImMemberFlags.Archived, true));
            Do<ImUnarchiveConversationRequest>(r => SetSelfFlag(r.ConvId, ImMemberFlags.Archived, false));
            Do<ImBlockConversationRequest>(r => SetSelfFlag(r.ConvId, ImMemberFlags.BlockedOther, true));
            Do<ImUnblockConversationRequest>(r => SetSelfFlag(r.ConvId, ImMemberFlags.BlockedOther, false));
            Do<ImMarkUnreadRequest>(r => SetSelfFlag(r.ConvId, ImMemberFlags.Unread, true));
            Do<ImUnMarkUnreadRequest>(r =>
            {
                var chat = ChatById(r.ConvId);
                chat.Self.ReadIndex = chat.Messages.Count - 1;
                SetSelfFlag(r.ConvId, ImMemberFlags.Unread, false);
            });
            Do<ImSetTypingRequest>(r => { });
            Do<ImSubscribeRequest>(r => Superscribe(r.ConvId, true));
            Do<ImUnsubscribeRequest>(r => Superscribe(r.ConvId, false));

            // Messages
            Do<ImSendRequest>(r =>
            {
                var chat = ChatById(r.ConvId);
                RequireAllowed(chat, ImPermittedActions.SendMessage);
                chat.Detail.Draft = null;
                AddMessage(chat, new PlaintextMessage { Type = ImMessageType.String, Origin = 0, String = r.Message, SendSequence = chat.Messages.Count });
            });
            Do<ImSendAttachmentRequest>(r =>
            {
                var chat = ChatById(r.ConvId);
                RequireAllowed(chat, ImPermittedActions.SendAttachmentMessage);
                var stored = Store(r.Path, "attachments");
                if (r.MoveFile)
                {
                    File.Delete(r.Path);
                }
                chat.Detail.Draft = null;
                AddMessage(chat, new AttachmentMessage
                {
                    Type = ImMessageType.Attachment,
                    Origin = 0,
                    String = r.Message,
                    MimeType = r.Metadata.MimeType,
                    FileName = r.Metadata.FileName,
                    FileSize = r.Metadata.FileSize,
                    Image = r.Metadata.Image == null ? null : new ImageDimensions { Width = r.Metadata.Image.Width, Height = r.Metadata.Image.Height },
                    Path = stored,
                });
                var storage = _state.Account.Plan?.Storage;
                if (storage != null)
                {
                    storage.UserUsed += r.Metadata.FileSize;
                    Changed(_state.Account);
                }
            });
            // Uploads finish as they start, so there is never one to retry or cancel.
            Do<ImRetryUploadRequest>(r =>
            {
                Attachment(ChatById(r.ConvId), r.Index);
                throw new EcapiException(ImResponseErrorCode.AlreadyInRequestedState, "The upload has finished");
            });
            Do<ImCancelUploadRequest>(r =>
            {
                Attachment(ChatById(r.ConvId), r.Index);
                throw new EcapiException(ImResponseErrorCode.AlreadyInRequestedState, "The upload has finished");
            });
            Do<ImAttachmentDownloadRequest>(r => Attachment(ChatById(r.ConvId), r.Index));
            On<ImStoreReservePathRequest>(r =>
            {
                var dir = Path.Combine(_storeDir, "attachments");
                Directory.CreateDirectory(dir);
                // The path is reserved by creating the file empty: the app writes into it.
                var path = Path.Combine(dir, Guid.NewGuid().ToString("N") + "." + (r.Extension ?? "").TrimStart('.'));
                File.Create(path).Dispose();
                return path;
            });
            Do<ImForwardMessageRequest>(r =>
            {
                var message = ChatById(r.SourceConvId).Messages.ElementAtOrDefault((int)r.Index) as PlaintextMessage
                              ?? throw new EcapiException(ImResponseErrorCode.AttachmentIdNotValid, $"No message {r.Index} in {r.SourceConvId}");
                var dest = ChatById(r.DestConvId);
                RequireAllowed(dest, ImPermittedActions.SendMessage);
                var copy = message is AttachmentMessage a
                    ? new AttachmentMessage { MimeType = a.MimeType, FileName = a.FileName, FileSize = a.FileSize, Image = a.Image, Path = a.Path, PreviewPath = a.PreviewPath }
                    : new PlaintextMessage();
                copy.Type = message.Type;
                copy.String = message.String;
                AddMessage(dest, copy);
            });
            Do<ImSaveDraftRequest>(r =>
            {
                var chat = ChatById(r.ConvId);
                chat.Detail.Draft = new ConversationDraft
                {
                    Message = r.Message,
                    AttachmentPath = r.AttachmentPath,
                    RemoveAttachmentIfUnsent = r.RemoveAttachmentIfUnsent,
                    Reply = r.Reply == null ? null : chat.Messages.ElementAtOrDefault(r.Reply.Value),
                };
                ChatChanged(chat);
            });
            On<ImMessagesRequest>(r =>
            {
                var messages = ChatById(r.ConvId).Messages;
                var page = r.Start != null ? messages.Skip(r.Start.Value).Take(r.Count)
                    : messages.Take(r.End ?? messages.Count).Reverse().Take(r.Count).Reverse();
                return new Results<ImMessage> { Values = page.ToList() };
            });
            Do<ImExtendMessagesRequest>(r => ChatById(r.ConversationId));
            On<ImMembersRequest>(r => new Results<ImMember>
            {
                Values = ChatById(r.ConvId).Members.Skip(r.Start ?? 0).Take(r.Count).ToList(),
            });
            On<ImDetailRequest>(r => Details(ChatById(r.ConvId)));

            // Lists and searches
            _actions[new ImCannedSearchRequest().Action] = j =>
            {
                var name = (string)j["type"];
                j.Remove("type");
                var r = j.ToObject<ImCannedSearchRequest>();
                var type = Enum.GetValues(typeof(ImCannedSearchType)).Cast<ImCannedSearchType?>().FirstOrDefault(t => SearchNames.Name(t.Value) == name)
                           ?? throw new EcapiException(EngineError.BadRequest, $"No canned search '{name}'");
                var summary = _state.Im.Searches[type];
                ImStateSectionSummary result = type == ImCannedSearchType.RecentCalls
                    ? new ImRecentCallsSearchResult { Results = _recentCalls.Skip((int)(r.Start ?? 0)).Take((int)(r.Count ?? int.MaxValue)).ToList() }
                    : (ImStateSectionSummary)new ImCannedSearchResult { Results = Listed(type).Select(ChatItem).Skip((int)(r.Start ?? 0)).Take((int)(r.Count ?? int.MaxValue)).ToList() };
                result.SearchSequence = summary.SearchSequence;
                result.TotalEntries = summary.TotalEntries;
                result.BadgeCount = summary.BadgeCount;
                result.Initialised = true;
                return result;
            };
            On<OmniSearchRequest>(r => Search(r, true, true, false, ContactEntityType.DialhintOther));
            On<GroupSearchRequest>(r => Search(r, false, true, true, null));
            On<IMableContactSearchRequest>(r => Search(r, true, false, false, null, r.ConvId));
            On<IMableContactWithCrossOrgHintSearchRequest>(r => Search(r, true, false, false, ContactEntityType.DialhintDuologue, r.ConvId));
            On<IMableContactDirectorySearchRequest>(r => Search(r, true, false, false, null));
            On<CallableSearchRequest>(r => Search(r, true, false, false, ContactEntityType.DialhintOther));
            On<DirectorySearchRequest>(r => Search(r, true, false, false, ContactEntityType.DialhintOther));
            On<ContentShareableToSearchRequest>(r => Search(r, true, true, false, ContactEntityType.DialhintOther));
            On<AttachmentShareableToRequest>(r => Search(r, false, true, false, null));
            Do<InviteRequest>(r => Person(Address(r.Email) ?? throw new EcapiException(ImResponseErrorCode.UserNotFound, "Not an address")));
            On<SuggestedContactsRequest>(r => new SuggestedContacts
            {
                Algorithm = "recent",
                Contacts = _people.Where(p => p != _self && p.Email != null)
                    .OrderByDescending(p => _chats.Where(c => c.Other?.UserUid == p.UserUid).Select(c => c.LastActivity).DefaultIfEmpty().Max())
                    .Select(p => new SuggestedContact { FirstName = p.Name.Split(' ')[0], LastName = p.Name.Contains(" ") ? p.Name.Substring(p.Name.IndexOf(' ') + 1) : "", Email = p.Email, Avatar = p.Avatar })
                    .ToList(),
            });
            On<NotificationsRequest>(r => new NotificationsUpdate
            {
                Values = Notifications(r),
                UnreadIm = _chats.Count(Unread),
                MissedCalls = _missedCalls,
            });

            // Pictures
            Do<ImSetAvatarRequest>(r =>
            {
                var chat = ChatById(r.ConvId);
                RequireAllowed(chat, ImPermittedActions.AvatarUpload);
                SetAvatar(r.ConvId, r.Path);
                Interstitial(chat, ImMessageType.AvatarChanged, 0);
            });
            Do<ImUnsetAvatarRequest>(r =>
            {
                ChatById(r.ConvId);
                SetAvatar(r.ConvId, null);
            });
            On<ImAvatarsRequest>(r => new AvatarResults
            {
                Results = _avatars.Skip(r.Start ?? 0).Take(r.Count)
                    .Select(a => new AvatarResult { Target = a.Key, Type = ContactAvatarType.SlUploaded, Path = a.Value }).ToList(),
            });
            On<ImAvatarDownloadHighResRequest>(r => _avatars.TryGetValue(r.Target ?? "", out var path)
                ? path
                : throw new EcapiException(ImResponseErrorCode.UserNotFound, $"No picture for {r.Target}"));
            Do<ImAvatarFileNotFoundRequest>(r =>
            {
                if (_avatars.TryGetValue(r.Target ?? "", out var path) && !File.Exists(path))
                {
                    SetAvatar(r.Target, null);
                }
            });
        }
    }
}
