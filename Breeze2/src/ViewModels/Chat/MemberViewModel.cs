/*
 * Wraps one conversation member for a member list and its popup. The display name and avatar are
 * fixed at construction. The other properties read the wrapped member on each get, and only
 * PopupIsOpen raises a change notification. Dialling and opening a one-to-one chat go through the
 * action receiver. Removal and admin changes go straight to a chat interface the view model builds
 * from the client it is given.
 */
using System;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Utils;
using CyviVex.Common;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Chat
{
    public class MemberViewModel : ViewModel
    {
        private readonly IActionReceiver _actionReceiver;
        private readonly string _conversationId;
        private readonly IEcapiChatInterface _ecapiInterface;
        private readonly ImMember _member;

        public MemberViewModel(
            string conversationId,
            ImMember member,
            IEcapiClient client,
            IActionReceiver actionReceiver
        )
        {
            _l10n = L10n.Base;

            _conversationId = conversationId;
            _member = member;
            _ecapiInterface = new EcapiChatInterface(client);

            _actionReceiver = actionReceiver;

            // A null name becomes empty and newlines are removed. The user's own entry is wrapped
            // in the "you" localised form.
            var name = (_member.Name ?? "").RemoveNewlines();
            Name = _member.IsSelf ? 
                L10niseDirectly("call_participants_youNamed_text", name) : name;
            AvatarViewModel = AvatarController.Get(_member.Avatar);
        }

        public int Index => _member.Index;

        public string Name { get; }

        /// <summary>
        /// A member still pending approval shows the pending-approval text instead of their email.
        /// </summary>
        public string Subtitle => PendingAcceptance ?
            L10niseDirectly("group_memberList_pendingApprovalByMember_description") :
            _member.Email;
            

        public string UserUid => _member.UserUid;

        public ECAPIImPresence ImPresence => _member.Presence;
        
        public AvatarViewModel AvatarViewModel { get; }

        public ImMemberFlags Flags => _member.Flags;

        public bool IsActive => 
            Flags.HasFlag(ImMemberFlags.Active);

        public bool PendingAcceptance =>
            Flags.HasFlag(ImMemberFlags.PendingAcceptance);

        public bool IsSelf => 
            _member.IsSelf;

        public bool IsAdmin => 
            _member.IsAdmin;
        
        public bool IsExternal =>
            _member.FromAnotherOrg;

        /// <summary>
        /// The command parameter must be a string naming a CallType member. A non-string fails the
        /// cast, and an unknown name makes Enum.Parse throw.
        /// </summary>
        public ICommand DialCommand => new AsyncCommand(async type =>
        {
            var dialType = (CallType)Enum.Parse(typeof(CallType), (string)type);
            
            await _actionReceiver.Post(new DialAction
            {
                UserUid = _member.UserUid,
                Type = dialType,
            });
        });

        private bool popupIsOpen;
        public bool PopupIsOpen
        {
            get => popupIsOpen;
            set
            {
                if (popupIsOpen == value) return;
                popupIsOpen = value;
                Changed(nameof(PopupIsOpen));
            }
        }

        public ICommand RemoveCommand => new AsyncCommand(async _ =>
        {
            await _ecapiInterface.RemoveMember(_conversationId, _member.Index);
        });

        public ICommand MessageCommand => new AsyncCommand(async _ =>
        {
            await _actionReceiver.Post(new OpenDuologueAction{UserUid = _member.UserUid});
        });

        /// <summary>
        /// Shares MessageCommand's behaviour, so "details" opens a one-to-one chat with the member.
        /// </summary>
        public ICommand DetailsCommand => MessageCommand;

        public ICommand ToggleAdmin => new BasicCommand(_ =>
        {
            // Inverts the IsAdmin value as it stands on the wrapped member when the command runs:
            // an admin is demoted, anyone else promoted.
            HandlePromoteDemote(!IsAdmin);
        });

        /// <summary>
        /// Being async void, the call is not awaited by the command, which returns before the
        /// server request completes.
        /// </summary>
        private async void HandlePromoteDemote(bool value)
        {
            await (value
                ? _ecapiInterface.PromoteMember(_conversationId, _member.Index)
                : _ecapiInterface.DemoteMember(_conversationId, _member.Index));
        }
    }
}
