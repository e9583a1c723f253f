/*
 * Wraps one recent-call search result as a list row, exposing its fields read-only and building
 * display text from them. Title strips localised markers from the contact name or number and adds
 * a call count, while Subtitle picks the number's own label or a localised description chosen by
 * number type and media. Selected and SelectedCommand are the only publicly settable members, and
 * each raises a change notification only when the value differs. Refresh re-announces Timestamp so
 * bound views read it again.
 */
using Breeze2.Controller;
using Breeze2.Controller.ECAPI;
using Breeze2.Converters;
using Breeze2.Support;
using Breeze2.ViewModels.Chat;
using CyviVex;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System;
using System.Text;
using System.Windows.Input;

namespace Breeze2.ViewModels.ChatList
{
    public class CallItemViewModel : ViewModel, IPrimaryContentItem
    {
        bool _selected;

        private RecentCallSearchItem Call { get; }
        /// <summary>
        /// The call's position in the server result list; RecentCallsViewModel passes it to
        /// UpdateMoveToTop as the ordering key.
        /// </summary>
        public int InitialIndex { get { return Call.Index; } }

        public CallItemViewModel(RecentCallSearchItem call)
        {
            Call = call;
            // The avatar view model is looked up once here, not on each read of AvatarViewModel.
            AvatarViewModel = AvatarController.Get(call.Avatar);
        }

        public string Id { get { return Call.Id; } }

        public int Count { get { return Call.Count; } }

        public bool Typing { get { return false; } }

        public bool Archived { get { return false; } }

        public RecentCallOutcome Outcome { get { return Call.Outcome; } }

        public string DuologueId { get { return Call.DuologueId; } }

        public string Name
        {
            get
            {
                // With no display name the formatted number is shown instead, so Name is never
                // taken from an empty DisplayName.
                if (!string.IsNullOrEmpty(Call.DisplayName))
                {
                    return Call.DisplayName;
                }

                return Call.Number.DisplayNumber;
            }
        }

        public string Title { get {
            // The converter is called directly rather than through a binding, so Title always
            // holds the marker-free text. With Count 3 the result is the "calls_count" string
            // filled with the title and 3, while Count 1 or 0 gives the bare title.
            var title = (string) new Views.Call.RemoveLocalisedMarkersConverter().Convert(Name, typeof(string), null, null);
            if (Count > 1) {
                    return L10niseDirectly("calls_count", title, Count);
                }
                else {
                    return title;
                }
        }}

        public string Subtitle
        {
            get
            {
                var number = Call.Number;
                if (!string.IsNullOrEmpty(number.Label))
                {
                    return number.Label;
                }

                // Only a Video media status selects the "video" key variant; every other status
                // uses "voice", e.g. an unknown number on a voice call gives
                // "calls_unknown_voice".
                string type = MediaStatus == RecentCallMediaStatus.Video ? "video" : "voice";

                switch (number.Type)
                {
                    case NumberType.Unknown:
                        return L10niseDirectly("calls_unknown_" + type);
                    // Internal and Cloud numbers share one description key.
                    case NumberType.Internal:
                    case NumberType.Cloud:
                        return L10niseDirectly("calls_internal_" + type);
                    case NumberType.Mobile:
                        return L10niseDirectly("contact_number_mobile");
                    case NumberType.Work:
                        return L10niseDirectly("contact_number_work");
                    case NumberType.Home:
                        return L10niseDirectly("contact_number_home");
                    // Number types without a case here fall through to an empty subtitle.
                    default:
                        break;
                }

                return string.Empty;
            }
        }

        public RecentCallMediaStatus MediaStatus { get { return Call.MediaStatus; } }

        public AvatarViewModel AvatarViewModel { get; private set; }

        /// <summary>
        /// Converted on every read, so a Changed("Timestamp") makes views recompute it from the
        /// stored raw value.
        /// </summary>
        public DateTime Timestamp { get { return TimingHelpers.FromTimestamp(Call.Timestamp); } }

        public bool Selected { get { return _selected; } set { if (_selected == value) return; _selected = value; Changed("Selected"); } }

        private ICommand _selectedCommand;
        public ICommand SelectedCommand { get { return _selectedCommand; } set { if (Equals(_selectedCommand, value)) return; _selectedCommand = value; Changed("SelectedCommand"); } }

        public void Refresh()
        {
            // Nothing is recomputed here; RecentCallsViewModel calls this on each update-timer
            // tick so views bound to Timestamp read it again.
            Changed("Timestamp");
        }

    }

}
