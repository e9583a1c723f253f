/*
 * Backs the details panel of a one-to-one conversation. Each newer conversation state fetches the
 * conversation details again. Setting Details sets the other member, and that member's own change
 * sequence decides when the name and contact list are rebuilt; each setter raises notifications
 * for the properties derived from it. Commands either post actions such as dialling, popups and
 * chat selection to the conversation controller, or call the chat interface directly for muting,
 * favourites and unhiding. Whether the block button can show also depends on a server capability
 * that arrives through a capability event.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.Utils;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Chat
{
    public partial class DuologueDetailViewModel : EcapiViewModel<ConversationState>
    {
        public ObservableCollection<ContactInfo> ContactInfoCollection { get; } = new ObservableCollection<ContactInfo>();

        private readonly IEcapiChatInterface _ecapiChatInterface;
        private readonly IActionReceiver _actionReceiver;
        /// <summary>
        /// Change sequence of the member last used to rebuild the contact details; starting at -1
        /// lets the first member with any non-negative sequence through.
        /// </summary>
        private int _otherChangeSeq = -1;

        public DuologueDetailViewModel(IEcapiClient client, string conversationId, IConversationController conversationController) : base(client)
        {
            Id = conversationId;
            _ecapiChatInterface = new EcapiChatInterface(client);
            _actionReceiver = conversationController;

            // BlockingEnabled is set only by this handler, so it stays false until capabilities
            // are reported.
            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
        }

        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities capabilities)
        {
            BlockingEnabled = capabilities.Get(ECAPIEndpointCapability.EnableBlockIndividualUserImsV1);
        }

        /// <summary>
        /// Copies only Details. Setting it in the initializer runs the setter, which sets Other and
        /// rebuilds the contact list, because the new instance starts with _otherChangeSeq at -1.
        /// Counter is not carried over.
        /// </summary>
        public static DuologueDetailViewModel FromExisting(IEcapiClient client, DuologueDetailViewModel other, IConversationController cont)
        {
            return new DuologueDetailViewModel(client, other.Id, cont)
            {
                Details = other.Details
            };
        }

        public string Id { get; }

        private string _name;

        /// <summary>
        /// Contact name of the other user
        /// </summary>
        public string Name
        {
            get => _name;
            private set 
            { 
                // The comparison is ordinal, so a change of letter case alone still counts as a
                // new name.
                if (String.Equals(_name, value, StringComparison.Ordinal))
                    return;
                _name = value; Changed(); 
            }
        }

        /// <summary>
        /// Details about the conversation itself
        /// </summary>
        /// <remarks>If data cannot be found for the specific ID of the conversation,
        /// this will be null.</remarks>
        private ConversationDetails _details;

        private ConversationDetails Details
        {
            get => _details;
            set
            {
                // When Equals reports the same details, nothing is raised and Other is not derived
                // again.
                if (Equals(_details, value))
                    return;
                _details = value;
                Changed(nameof(IsCrossOrg));
                Changed(nameof(IsFavourite));
                Changed(nameof(MuteNotifications));
                Changed(nameof(CanChat));
                Changed(nameof(IsConference));
                Changed(nameof(IsBlocked));
                Changed(nameof(ShowBlockButton));
                Changed(nameof(CanBlock));
                // Runs after the notifications above, so listeners on Details-based properties are
                // told before Other and the contact list change.
                OnDetailsChanged();
                Changed();
            }
        }

        public void OnDetailsChanged()
        {
            Other = Details?.Other;
        }

        private ImMember _other;

        private ImMember Other
        {
            get => _other;
            set
            {
                if (Equals(_other, value))
                    return;
                _other = value;
                Changed(nameof(ImPresence));
                Changed(nameof(OtherIndex));
                Changed(nameof(CallCommand));
                Changed(nameof(VideoDialAction));
                Changed(nameof(AudioDialAction));
                Changed(nameof(ContentDialAction));
                Changed(nameof(OrgName));
                Changed(nameof(IsVerified));
                Changed(nameof(ShowVerifiedBadge));
                Changed(nameof(IsExternal));
                OnOtherChanged();
                Changed();
            }
        }

        public void OnOtherChanged()
        {
            // The contact list is rebuilt only when the member's ChangeSeq has advanced: with 3
            // stored, a new member object at 3 is skipped and one at 4 triggers a rebuild. A null
            // Other leaves both the stored sequence and the last contact list unchanged.
            if (Other != null && Other.ChangeSeq > _otherChangeSeq)
            {
                UpdateContactDetails(Other);
                _otherChangeSeq = Other.ChangeSeq;
            }
        }

        /// <summary>
        /// Falls back to the enum's default value when there is no other member.
        /// </summary>
        public ECAPIImPresence ImPresence => Other?.Presence ?? default(ECAPIImPresence);

        public int? OtherIndex => Other?.Index;

        /// <summary>
        /// The conversation has members from another org
        /// </summary>
        public bool IsCrossOrg => Details?.HasCrossOrgMembers ?? false;

        public string OrgName => Other?.OrgName;

        private bool IsVerified => Other?.IsVerified ?? false;

        private bool IsExternal => Other?.FromAnotherOrg ?? false;

        public bool ShowVerifiedBadge => IsExternal && IsVerified;

        #region Avatar
        private AvatarViewModel _avatarViewModel;

        public AvatarViewModel AvatarViewModel
        {
            get => _avatarViewModel;
            private set
            {
                if (Equals(_avatarViewModel, value))
                    return;
                _avatarViewModel = value;
                Changed();
            }
        }
        #endregion Avatar

        public bool IsConference => Details?.Avatar?.Type == ContactEntityType.Conference;

        #region Blocking user
        private bool _blockingEnabled;

        public bool BlockingEnabled
        {
            get => _blockingEnabled;
            private set
            {
                if (_blockingEnabled == value) return;

                _blockingEnabled = value;
                Changed(nameof(ShowBlockButton));
                Changed(nameof(BlockingEnabled));
            }
        }

        /// <summary>
        /// Exact comparison: a DisabledReason holding YouBlockedThem together with other flags reads
        /// as not blocked here, while the header view tests it with HasFlag.
        /// </summary>
        public bool IsBlocked => Details != null &&
                                 Details.DisabledReason == ECAPIConversationDisabledReason.YouBlockedThem;

        /// <summary>
        /// We can only block if it is a duologue and only the other user does not have the user blocked already,
        /// neither side can have blocked the other
        /// </summary>
        private bool CanBlock => Details?.PermittedActions.HasFlag(ImPermittedActions.BlockConversation) ?? false;

        /// <summary>
        /// Shown only when the capability is on, the server permits blocking, and the conversation
        /// is not already disabled because you blocked them.
        /// </summary>
        public bool ShowBlockButton => BlockingEnabled && CanBlock && !IsBlocked;

        /// <summary>
        /// Each get returns a new command. The popup receives a null conversation ID when no
        /// details have been fetched.
        /// </summary>
        public ICommand BlockCommand => new AsyncCommand(async _ =>
        {
            await _actionReceiver.Post(new ChangePopupAction
            {
                Popup = Breeze2Popup.BlockUser,
                Visible = true,
                Parameter = new BlockUserOptions
                {
                    ConversationId = Details?.Id,
                }
            });
        });
        #endregion

        public ICommand ToggleNotificationsCommand => new AsyncCommand(async _ =>
        {
            // Sends the inverse of the current MuteNotifications value.
            await _ecapiChatInterface.SetMute(Id, !MuteNotifications);
        });

        #region Calling
        /// <summary>
        /// Can execute only while the other member has an index. Any parameter that is not a
        /// DialAction is ignored.
        /// </summary>
        public AsyncCommand CallCommand => new AsyncCommand(async param =>
        {
            if (param is DialAction action)
            {
                await _actionReceiver.Post(action);
            }
        }, _ => OtherIndex != null);

        /// <summary>
        /// The three dial actions differ only in call type. MemberIndex is null when there is no
        /// other member, and the guard on CallCommand rejects that case.
        /// </summary>
        public DialAction VideoDialAction => new DialAction
        {
            ConversationId = Id,
            MemberIndex = OtherIndex,
            Type = CallType.Default
        };

        public DialAction AudioDialAction => new DialAction
        {
            ConversationId = Id,
            MemberIndex = OtherIndex,
            Type = CallType.AudioOnly
        };

        public DialAction ContentDialAction => new DialAction
        {
            ConversationId = Id,
            MemberIndex = OtherIndex,
            Type = CallType.ContentOnly
        };
        #endregion

        public ICommand OpenChatCommand => new AsyncCommand(async _ =>
        {
            // If a user has hidden a chat and it appears in results then make it visible
            await _ecapiChatInterface.UnhideConversation(Id);
            // Posted only after the unhide call returns, so the selection in Recents follows the
            // unhide.
            await _actionReceiver.Post(new SelectChatAction
            {
                ConversationId = Id,
                View = ControllerView.Recents
            });
        });

        public ICommand ShowHighResCommand => new AsyncCommand(async _ =>
        {
            await _actionReceiver.Post(new ChangePopupAction
            {
                Popup = Breeze2Popup.HighResAvatar,
                Parameter = AvatarViewModel,
                Visible = true,
            });
        });

        #region Details view

        private ICommand _showDetailsCommand;
        public ICommand ShowDetailsCommand { get => _showDetailsCommand; set { if (Equals(_showDetailsCommand, value)) return; _showDetailsCommand = value; Changed(); } }

        /// <summary>
        /// A new command is built on each get, so every ContactInfo created in UpdateContactDetails
        /// holds its own instance. Arguments that are not a ContactInfo do nothing.
        /// </summary>
        private AsyncCommand ContactInfoClicked => new AsyncCommand(async arg =>
        {
            if (!(arg is ContactInfo info))
            {
                return;
            }

            await DoContactInfoClicked(info);
        });

        private async Task DoContactInfoClicked(ContactInfo ci)
        {
            var n = ci.Number;
            //Check for email address
            if (n.Type == NumberType.Email)
            {
                // Emails open through a mailto link, with surrounding whitespace trimmed from the
                // address; every other number type is dialled.
                await ProcessSpawner.SendEmail("mailto:" + n.DisplayNumber.Trim());
            }
            else
            {
                await _actionReceiver.Post(new DialAction { Number = n });
            }
        }

        private void UpdateContactDetails(ImMember m)
        {
            Name = m.Name;

            // The list is rebuilt from scratch on each call, so entries from a previous member
            // never linger.
            ContactInfoCollection.Clear();

            if (!String.IsNullOrEmpty(m.Email))
            {
                var email = new ECAPINumber
                {
                    Type = NumberType.Email,
                    DisplayNumber = m.Email
                };

                var ci = new ContactInfo(email, ContactInfoClicked);
                // Inserted at index 0 into the emptied list, so the email entry comes before all
                // the numbers.
                ContactInfoCollection.Insert(0, ci);
            }

            // With no numbers, the list holds at most the email entry.
            if (m.Numbers == null)
            {
                //Not all contacts have numbers, but that's okay.
                return;
            }

            foreach (var n in m.Numbers)
            {
                ContactInfoCollection.Add(new ContactInfo(n, ContactInfoClicked));
            }
        }

        /// <summary>
        /// Chooses remove or add from the current IsFavourite value.
        /// </summary>
        public ICommand FavouriteCommand => new AsyncCommand(async _ =>
        {
            if (IsFavourite)
            {
                await _ecapiChatInterface.RemoveFavourite(Id);
            }
            else
            {
                await _ecapiChatInterface.AddFavourite(Id);
            }
        });
        #endregion

        protected override async Task ConsumeStateImpl(ConversationState state)
        {
            if (state.ChangeSeq > Counter)
            {
                // Details may come back null when no data exists for this ID; in that case
                // AvatarController receives a null avatar.
                Details = await _ecapiChatInterface.ConversationsDetails(Id);
                AvatarViewModel = AvatarController.Get(Details?.Avatar);

                // Counter is recorded only after the fetch, so an older or repeated state triggers
                // no second fetch.
                Counter = state.ChangeSeq;
            }
        }

    }
}
