/*
 * Drives the toolbar's do-not-disturb controls. Each ECAPI state passed to ConsumeStateImpl
 * updates the supported, enabled, offline and end-time fields, and their setters raise change
 * notifications for the derived ShowPlacard, EndTime and EndTimeKey properties. Commands either
 * post popup-visibility actions to the action receiver or send timed-DND and finish-DND requests
 * through a notifications interface built from the same client. Each update-timer tick re-raises
 * EndTimeKey, so the relative "today"/"tomorrow" wording is recomputed against the current clock.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using CyviVex.Common;
using CyviVex.ECAPI.Enums;
using ECAPI = CyviVex.ECAPI;

namespace Breeze2.ViewModels.Toolbar
{
    public class DNDViewModel : EcapiViewModel<ECAPI.State>, IModal
    {
        private int PrivateZIndex;
        private bool PrivateVisible;
        private bool PrivateSupported;
        private bool PrivateOffline;
        private bool PrivateEnabled;
        private long? PrivateEndTimeTimestamp;

        public Breeze2Popup Popup { get { return Breeze2Popup.DNDTimePicker; } }

        private readonly IActionReceiver _actionReceiver;
        private readonly IEcapiNotificationsInterface _ecapiNotificationsInterface;

        public int ZIndex
        {
            get { return PrivateZIndex; }
            set
            {
                if (PrivateZIndex == value) return;
                PrivateZIndex = value;
                Changed();
            }
        }

        public bool Visible
        {
            get { return PrivateVisible; }
            set
            {
                if (PrivateVisible == value) return;
                PrivateVisible = value;
                Changed();
            }
        }

        public DNDViewModel(ECAPI.IEcapiClient client, IActionReceiver actionReceiver) : base(client)
        {
            PopupController.Register(this, AppWindowType.Main);
            _actionReceiver = actionReceiver;
            UpdateTimer.Elapsed += UpdateTimer_Elapsed;
            // The four duration labels are localised once here and are not refreshed afterwards.
            Minutes30 = L10niseDirectly("duration_minutes", 30);
            Hours1 = L10niseDirectly("duration_one_hour");
            Hours2 = L10niseDirectly("duration_hours", 2);
            Hours8 = L10niseDirectly("duration_hours", 8);
            _ecapiNotificationsInterface = new EcapiNotificationsInterface(client);
        }

        private void UpdateTimer_Elapsed(object sender, DateTime now)
        {
            Changed("EndTimeKey");
        }

        /// <summary>
        /// Picks one of four localisation keys by comparing the end with the current local time,
        /// stores that key's format values on the given view model, and returns the key. For
        /// example, at Monday 10:00 an end of Monday 18:00 gives the today key, Tuesday 09:00 gives
        /// the tomorrow key, Friday 09:00 gives the day-name key, and any end further off gives the
        /// date key.
        /// </summary>
        public static string RenderDNDEndTime(ViewModel vm, DateTime end)
        {
            var now = DateTime.Now;
            string key;
            if (end.Date == now.Date)
            {
                key = "presence_dnd_until_today";
                vm.SetL10nValues(key, end.ToShortTimeString());
            }
            else if (end.Date == (now + TimeSpan.FromDays(1)).Date)
            {
                key = "presence_dnd_until_tomorrow";
                vm.SetL10nValues(key, end.ToShortTimeString());
            }
            else if (end <= now + TimeSpan.FromDays(6))
            {
                key = "presence_dnd_until_day";
                var dow = CyviVex.Controls.L10n.L10n.Locale.DateTimeFormat.GetDayName(end.DayOfWeek);
                vm.SetL10nValues(key, dow, end.ToShortTimeString());
            }
            else
            {
                key = "presence_dnd_until_date";
                vm.SetL10nValues(key, end.ToShortDateString(), end.ToShortTimeString());
            }
            return key;
        }
        public string Minutes30 { get; }
        public string Hours1 { get; }
        public string Hours2 { get; }
        public string Hours8 { get; }

        /// <summary>
        /// Applies the same rule as ConsumeStateImpl plus ShowPlacard, but directly to a raw state:
        /// the placard needs DND to be present, supported, enabled and connected.
        /// </summary>
        public static bool ShouldShowPlacard(ECAPI.State state)
        {
            if (state.Account.DND == null) return false;
            var offline = !state.Setup.EvsipConnected;
            var dnd = state.Account.DND;
            return dnd.Supported && dnd.Enabled && !offline;
        }

        public bool Supported
        {
            get { return PrivateSupported; }
            private set {
                if (PrivateSupported == value) return;
                PrivateSupported = value;
                Changed("Supported");
            }
        }

        public bool Offline
        {
            get { return PrivateOffline; }
            private set
            {
                if (PrivateOffline == value) return;
                PrivateOffline = value;
                // ShowPlacard is derived from Offline, so it is notified together with it.
                Changed("ShowPlacard");
                Changed("Offline");
            }
        }

        public bool Enabled
        {
            get { return PrivateEnabled; }
            private set
            {
                if (PrivateEnabled == value)
                {
                    return;
                }

                PrivateEnabled = value;
                // ShowPlacard is derived from Enabled, so it is notified together with it.
                Changed("ShowPlacard");
                Changed("Enabled");
            }
        }

        public long? EndTimeTimestamp
        {
            get { return PrivateEndTimeTimestamp; }
            private set
            {
                // Besides its own notification, a change here re-raises EndTime and EndTimeKey,
                // because both are computed from this timestamp.
                if (EndTimeTimestamp == value)
                {
                    return;
                }

                PrivateEndTimeTimestamp = value;
                Changed("EndTime");
                Changed("EndTimeKey");
                Changed();
            }
        }

        public DateTime? EndTime
        {
            get { return EndTimeTimestamp == null ? default(DateTime?) : TimingHelpers.FromTimestamp(EndTimeTimestamp.Value); }
        }

        public string EndTimeKey
        {
            // With no end time, a fixed 1 January 1970 date is rendered. It is neither today nor
            // tomorrow and is earlier than now plus six days, so it takes the day-name branch.
            get { return RenderDNDEndTime(this, EndTime ?? new DateTime(1970, 1, 1)); }
        }

        public bool ShowPlacard
        {
            // Supported is not checked here because ConsumeStateImpl already folds it into
            // Enabled.
            get { return Enabled && !Offline; }
        }

        public ICommand ShowTimePickerCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                    await _actionReceiver.Post(new ChangePopupAction { Popup = Breeze2Popup.DNDTimePicker, Visible = true }));
            }
        }

        public ICommand HideTimePickerCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                    await _actionReceiver.Post(new ChangePopupAction{ Popup = Breeze2Popup.DNDTimePicker, Visible = false }));
            }
        }

        public async Task SetDND(DateTime endTime)
        {
            await _ecapiNotificationsInterface.TimedDND(endTime);
        }

        public ICommand SetDNDCommand
        {
            get
            {
                return new AsyncCommand(async mins =>
                {
                    // The command parameter is unboxed as a long number of minutes and added to
                    // the current UTC time, so a parameter of 30 ends DND thirty minutes from now.
                    var end = DateTime.UtcNow.AddMinutes((long) mins);
                    await SetDND(end);
                });
            }
        }

        public ICommand FinishDNDCommand
        {
            get
            {
                return new AsyncCommand(async _ => 
                    await _ecapiNotificationsInterface.FinishDND());
            }
        }

        protected override async Task ConsumeStateImpl(ECAPI.State state)
        {

            // A state without an account returns before any field is touched, so the previous
            // values stay displayed.
            if (state.Account == null)
            {
                return;
            }

            Offline = !state.Setup.EvsipConnected;

            if (state.Account.DND == null)
            {
                Supported = false;
                // When the DND block is absent, EndTimeTimestamp keeps its last value.
                Enabled = false;
            }
            else
            {
                var dnd = state.Account.DND;
                Supported = dnd.Supported;
                // Enabled is only true when DND is also supported.
                Enabled = dnd.Supported && dnd.Enabled;
                EndTimeTimestamp = dnd.EndTime;
            }
        }
    }
}
