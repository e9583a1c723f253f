/*
 * Wraps one call participant for display and offers commands that post call actions about that
 * participant. Nearly every display property reads straight from the wrapped CallParticipant.
 * Replacing it through Update therefore raises change notifications for all of them at once.
 * Commands pass CallAction objects to the IActionReceiver given at construction. Any resulting
 * change reaches the view only through a later Update with a new participant object.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Chat;
using CyviVex.Common;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Call
{
    public class ParticipantViewModel : ViewModel
    {
        /// <summary>
        /// The localiser and action receiver are assigned before Update, which goes on to call
        /// SetL10nValues and makes the commands usable.
        /// </summary>
        public ParticipantViewModel(CallParticipant participant, IActionReceiver actionReceiver)
        {
	        _l10n = new L10n(false);
            _actionReceiver = actionReceiver;
            Update(participant);
        }

        public CallParticipant Participant
        {
            get { return _Participant; }
            private set
            {
                // This list names each property below that reads Participant, so a new participant
                // object refreshes them all. A property added later that reads Participant needs
                // its own Changed call here.
                if (Equals(_Participant, value))
                    return;
                _Participant = value;
                Changed("Id");
                Changed("StorageIndex");
                Changed("JoinOrder");
                Changed("UserUid");
                Changed("IsSelf");
                Changed("Name");
                Changed("Primary");
                Changed("PrimaryLower");
                Changed("Number");
                Changed("Secondary");
                Changed("Label");
                Changed("AudioMute");
                Changed("VideoMute");
                Changed("ConferenceMute");
                Changed("DeviceMute");
                Changed("CanChangeConferenceMute");
                Changed("State");
                Changed("CallRole");
                Changed("IsPresenting");
                Changed("ConferenceState");
                Changed("RaiseHandSeq");
                Changed("RaiseHandCriteria");
                Changed("HandRaised");
                Changed();
            }
        }

        /// <summary>
        /// Cache for PrimaryLower: the last Primary seen and its lowercased form. Both start empty,
        /// so an empty Primary needs no lowercasing.
        /// </summary>
        string _lastPrimary = "";
        string _lastPrimaryLower = "";
        public long Id => Participant.Id;
        public long StorageIndex => Participant.StorageIndex;
        public long JoinOrder => Participant.JoinOrder;
        public string UserUid => Participant.UserUid;
        public bool IsSelf => Participant.IsSelf;

        /// <summary>
        /// Falls back to the number when the name is null or empty; Secondary does the same with
        /// the label.
        /// </summary>
        public string Primary => !string.IsNullOrEmpty(Name) ? Name : Number;

        string PrimaryLower
        {
            get
            {
                // Lowercases only when Primary differs from the cached value, so repeated searches
                // reuse one string. For example, Primary "Ann" read twice is lowercased once.
                if (Primary != _lastPrimary)
                {
                    _lastPrimaryLower = Primary.ToLower();
                    _lastPrimary = Primary;
                }
                return _lastPrimaryLower;
            }
        }
        public string Secondary => !string.IsNullOrEmpty(Label) ? Label : Number;

        /// <summary>
        /// Substring test against the lowercased primary text with an ordinal comparison, so the
        /// caller must pass lowercase text: "ann" matches "Ann Lee" but "Ann" does not. A null or
        /// empty s matches every participant.
        /// </summary>
        public bool MatchesSearchString(string s) => PrimaryLower.Contains(s ?? "");

        public string Name => Participant.Name;
        public string Number => Participant.Number;
        public string Label => Participant.Label;
        public bool AudioMute => Participant.AudioMuted;
        public bool VideoMute => Participant.VideoMuted;
        public bool ConferenceMute => Participant.RemoteMuted;
        public bool DeviceMute => Participant.LocalMuted;
        public bool CanChangeConferenceMute => Participant.CanToggleAudioMute;

        public AvatarViewModel AvatarViewModel
        {
            get { return _AvatarViewModel; }
            private set
            {
                if (Equals(_AvatarViewModel, value))
                    return;
                _AvatarViewModel = value;
                Changed();
            }
        }

        public ECAPICallState State => Participant.State;
        public CallRole CallRole => Participant.CallRole;
        public bool IsPresenting => CallRole == CallRole.Presenter;
        public CallConfState ConferenceState => Participant.ConferenceState;
        /// <summary>
        /// Always reports Online; nothing here reads a presence value from the participant.
        /// </summary>
        public CyviVex.ECAPI.Enums.ECAPIImPresence ImPresence => CyviVex.ECAPI.Enums.ECAPIImPresence.Online;
        public long? RaiseHandSeq => Participant.RaiseHandSeq;
        /// <summary>
        /// Gives a value for ordering by raised hand. A sequence of 0 becomes long.MaxValue, so in
        /// an ascending sort seq 0 comes after seq 3 and seq 7; null stays null.
        /// </summary>
        public long? RaiseHandCriteria => RaiseHandSeq == 0 ? long.MaxValue : RaiseHandSeq;
        /// <summary>
        /// A null sequence compares as false, so only a positive sequence counts as a raised hand.
        /// </summary>
        public bool HandRaised => Participant.RaiseHandSeq > 0;
        
        /// <summary>
        /// Each read of this property builds a new command. For the local participant a kick posts
        /// Leave, so removing yourself leaves the call instead of kicking your own id.
        /// </summary>
        public ICommand KickCommand => new AsyncCommand(async _ =>
       {
           if (IsSelf)
           {
               await _actionReceiver.Post(new CallAction
               {
                   Type = CallActionType.Leave
               });
           }
           else
           {
               await _actionReceiver.Post(new CallAction
               {
                   Type = CallActionType.Kick,
                   ParticipantId = Id
               });
           }
       });

        public ICommand ClearCommand => new AsyncCommand(async _ =>
       {
           await _actionReceiver.Post(new CallAction
           {
               Type = CallActionType.Clear
           });

       });
        /// <summary>
        /// The argument must be a boxed bool: true posts Promote and false posts Demote, and any
        /// other argument fails the cast. MuteCommand follows the same rule with Mute and Unmute.
        /// </summary>
        public ICommand PromoteCommand => new AsyncCommand(async arg =>
       {
           if ((bool)arg)
           {
               await _actionReceiver.Post(new CallAction
               {
                   Type = CallActionType.Promote,
                   ParticipantId = Id
               });
           }
           else
           {
               await _actionReceiver.Post(new CallAction
               {
                   Type = CallActionType.Demote,
                   ParticipantId = Id
               });
           }
       });
        public ICommand MuteCommand => new AsyncCommand(async arg =>
       {
           if ((bool)arg)
           {
               await _actionReceiver.Post(new CallAction
               {
                   Type = CallActionType.Mute,
                   ParticipantId = Id
               });
           }
           else
           {
               await _actionReceiver.Post(new CallAction
               {
                   Type = CallActionType.Unmute,
                   ParticipantId = Id
               });
           }
       });
        public ICommand LeaveCommand => new AsyncCommand(async _ =>
       {
           await _actionReceiver.Post(new CallAction
           {
               Type = CallActionType.Leave
           });

       });
        /// <summary>
        /// Posts only a request carrying this participant's id; HandRaised changes once Update
        /// brings a participant whose RaiseHandSeq is no longer positive.
        /// </summary>
        public ICommand LowerHandCommand => new AsyncCommand(async _ =>
       {
           await _actionReceiver.Post(new CallAction
           {
               Type = CallActionType.LowerHand,
               ParticipantId = Id
           });

       });

        /// <summary>
        /// Returns false and changes nothing when given the object already held; the (object) cast
        /// forces a reference comparison that ignores any == overload. Otherwise it swaps the
        /// participant, which raises every dependent notification. It then refreshes the avatar,
        /// the localised kick title with the new name and, for the local participant, the self
        /// label, and returns true.
        /// </summary>
        public bool Update(CallParticipant part)
        {
            if ((object)Participant == part)
            {
                return false;
            }
            Participant = part;
            AvatarViewModel = AvatarController.Get(Participant.Avatar);
            SetL10nValues("call_kickParticipant_title", Name);
            if (IsSelf) SetL10nValues("call_participants_youNamed_text", Name);
            return true;
        }

	    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
	    CallParticipant _Participant;

	    readonly IActionReceiver _actionReceiver;


	    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
	    AvatarViewModel _AvatarViewModel;
    }

}
