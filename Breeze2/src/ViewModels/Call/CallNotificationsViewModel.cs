/*
 * Drives the small in-call notification banner: it holds the banner's kind, text, icon and open
 * state, plus the UI event and parameter that a click on it should raise. Public methods fill the
 * banner for raised hands, copied join details or chat messages. It listens to the parent call
 * view model to hide the banner once the call ends. It also listens to the conference management
 * view model to refresh or close the raised-hand banner as hands change. Dispose detaches both
 * handlers.
 */
using System.Collections.Generic;
using System.Linq;
using Breeze2.Views.Call;

namespace Breeze2.ViewModels.Call
{
    public class CallNotificationsViewModel : ViewModel, System.IDisposable
    {
        private readonly CallViewModel _parent;

        public CallNotificationsViewModel(CallViewModel parent)
        {
            _parent = parent;
            // These handlers keep this object reachable from the parent until Dispose detaches the
            // same two handlers.
            _parent.PropertyChanged += CVM_PropertyChanged;
            _parent.ConferenceManagementViewModel.PropertyChanged += ConferenceManagementVM_PropertyChanged;
        }

        public InCallNotificationType Type
        {
            get { return _type; }
            set
            {
                if (_type == value) return;
                _type = value;
                // ConstrainWidth is derived from Type, so its change is raised here too; bindings
                // to it would otherwise go stale.
                Changed("ConstrainWidth");
                Changed("Type");
            }
        }

        private InCallNotificationType _type = InCallNotificationType.Hidden;

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                if (_isOpen == value) return;
                _isOpen = value;
                Changed("IsOpen");
            }
        }

        private bool _isOpen;

        public string Icon
        {
            get { return _icon; }
            private set
            {
                if (string.Equals(_icon, value, System.StringComparison.Ordinal)) return;
                _icon = value;
                Changed("Icon");
            }
        }

        private string _icon;

        public string Title
        {
            get { return _title; }
            private set
            {
                if (string.Equals(_title, value, System.StringComparison.Ordinal)) return;
                _title = value;
                Changed("Title");
            }
        }

        private string _title;

        public string Subtitle
        {
            get { return _subtitle; }
            private set
            {
                if (string.Equals(_subtitle, value, System.StringComparison.Ordinal)) return;
                _subtitle = value;
                Changed("Subtitle");
            }
        }

        private string _subtitle;

        public CallUIEvents? Event
        {
            get { return _event; }
            set
            {
                if (_event == value) return;
                _event = value;
                Changed("Event");
            }
        }

        private CallUIEvents? _event;

        public object EventParameter
        {
            get { return _eventParameter; }
            set
            {
                if (Equals(_eventParameter, value)) return;
                _eventParameter = value;
                Changed("EventParameter");
            }
        }

        private object _eventParameter;

        /// <summary>
        /// True only for the raised-hand and message banners; for example, it is false for
        /// CopyLink.
        /// </summary>
        public bool ConstrainWidth
        {
            get { return Type == InCallNotificationType.RaisedHand || Type == InCallNotificationType.Message; }
        }
        private void CVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CallNotEnded":

                    // Only the change to an ended call matters; the banner closes and resets to
                    // Hidden so nothing lingers after the call.
                    if (!_parent.CallNotEnded)
                    {
                        IsOpen = false;
                        Type = InCallNotificationType.Hidden;
                    }

                    break;
            }
        }

        private void ConferenceManagementVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "NumberOfRaisedHands":

                    // The list is rebuilt from the parent's participants, not from the event, so
                    // it holds every hand raised at this moment.
                    UpdateRaiseHand(_parent.Participants.Where(p => p.HandRaised).ToList());

                    break;
            }
        }

        private void UpdateRaiseHand(List<ParticipantViewModel> raisedHandParticipants)
        {
            // Text is refreshed only while the raised-hand banner is shown; another banner, such
            // as a message, is left as it is.
            if (!(Type == InCallNotificationType.RaisedHand)) return;

            // An empty list means the last hand was lowered, so the banner closes. With one hand,
            // the title is that person's name. With three, the title is generic and the subtitle
            // is formatted with the count 3.
            if (raisedHandParticipants.Count == 0)
            {
                IsOpen = false;
                Type = InCallNotificationType.Hidden;
            }
            else
            {
                var p1 = raisedHandParticipants[0];

                if (raisedHandParticipants.Count == 1)
                {
                    Title = p1.Name;
                    Subtitle = L10niseDirectly("notification_handRaised_text");
                }
                else
                {
                    Title = L10niseDirectly("notification_handRaised_multiple_title");
                    Subtitle = L10niseDirectly("notification_handRaised_multiple_text", raisedHandParticipants.Count);
                }
            }
        }

        public void OpenOrCloseRaiseHand(List<ParticipantViewModel> raisedHandParticipants)
        {
            // The banner opens only while the call is live, the user may lower others' hands, and
            // at least one hand is up; otherwise it closes, but only if the raised-hand banner is
            // the one shown.
            if (_parent.CallNotEnded && _parent.ConferenceManagementViewModel.CanLowerOtherHands && raisedHandParticipants.Count > 0)
            {
                Event = CallUIEvents.RaisedHandNotificationClicked;
                EventParameter = null;

                // Type must be set before UpdateRaiseHand, which returns early for any other type
                // and would leave the previous banner's title and subtitle.
                Type = InCallNotificationType.RaisedHand;

                Icon = "hand_raised_tint";

                UpdateRaiseHand(raisedHandParticipants);

                // Opened last, so the banner appears with its content already set.
                IsOpen = true;
            }
            else
            {
                if (Type == InCallNotificationType.RaisedHand)
                {
                    IsOpen = false;
                    Type = InCallNotificationType.Hidden;
                }
            }
        }

        public void CopyLink()
        {
            Title = L10niseDirectly("joinInfo_notification_meetingLink_title");
            Subtitle = L10niseDirectly("joinInfo_notification_text");
            Icon = "success_tint";

            IsOpen = true;

            // The event and parameter are cleared so nothing from an earlier banner stays attached
            // to this one.
            Event = null;
            EventParameter = null;

            Type = InCallNotificationType.CopyLink;
        }

        public void CopyDN()
        {
            Title = L10niseDirectly("meeting_meeting_id_label");
            Subtitle = L10niseDirectly("joinInfo_notification_text");
            Icon = "success_tint";

            IsOpen = true;

            Event = null;
            EventParameter = null;

            Type = InCallNotificationType.CopyDN;
        }

	     public void Message(string title, string text, string convId, bool openInMainWindow)
	     {
		     Title = title; // unescaped
		     Subtitle = text;
		     Icon = "chat_dark";

		     IsOpen = true;

		     Type = InCallNotificationType.Message;

		     // In the main window the conversation id travels as the event parameter; otherwise
		     // the chat button event is raised with no parameter.
		     if (openInMainWindow)
		     {
			     Event = CallUIEvents.DuologueChatNotification;
			     EventParameter = convId;
		     }
		     else
		     {
			     Event = CallUIEvents.ChatButton;
			     EventParameter = null;
		     }
	     }

        public void Dispose()
        {
            _parent.PropertyChanged -= CVM_PropertyChanged;
            _parent.ConferenceManagementViewModel.PropertyChanged -= ConferenceManagementVM_PropertyChanged;
        }
    }
}
