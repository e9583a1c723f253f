/*
 * Supplies phone dial-in details for a call. When the mirrored Call first reports dial info, it
 * fetches the conference's PSTN numbers on the UI dispatcher and groups them by country into
 * PSTNNumbersViewModel entries sorted by name. It then picks a default country from the system
 * locale. Commands switch between phone and VoIP audio and change the selected country.
 */
using CyviVex.Common;
using CyviVex.Controls;
using CyviVex.ECAPI;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Breeze2.Controller.ECAPI;
using Clock = NodaTime.SystemClock;
using Log = Serilog.Log;

namespace Breeze2.ViewModels.Call
{
    public class PhoneAudioViewModel : ChildViewModel<CallViewModel>
    {
        private readonly IEcapiCallInterface ecapiCallInterface;

        /// <inheritdoc />
        [ProxiedFromParent(null)]
        public string CallId
        {
            get => callId;
            private set
            {
                if (string.Equals(callId, value, StringComparison.Ordinal)) return;
                callId = value;
                Changed();
            }
        }

        private string callId;

        /// <inheritdoc />
        [ProxiedFromParent(null)]
        public CyviVex.ECAPI.Call Call
        {
            get => call;
            private set
            {
                if (Equals(call, value)) return;
                call = value;
                // OnCallChanged runs on every distinct Call value, so the dial-info check repeats
                // as call updates arrive.
                OnCallChanged();
                Changed();
            }
        }

        private CyviVex.ECAPI.Call call;

        /// <inheritdoc />
        [ProxiedFromParent(null)]
        public string ConferenceDN
        {
            get => conferenceDN;
            private set
            {
                if (string.Equals(conferenceDN, value, StringComparison.Ordinal)) return;
                conferenceDN = value;
                Changed();
            }
        }

        private string conferenceDN;

        public bool HasDialInfo
        {
            get => hasDialInfo;
            set
            {
                if (hasDialInfo == value) return;
                hasDialInfo = value;
                Changed();
            }
        }
        private bool hasDialInfo = false;

        public List<PSTNNumbersViewModel> PSTNNumbers
        {
            get => pstnNumbers;
            set
            {
                // List does not override Equals, so a freshly built list always counts as a change
                // and notifies.
                if (Equals(PSTNNumbers, value)) return;
                pstnNumbers = value;
                Changed();
            }
        }
        private List<PSTNNumbersViewModel> pstnNumbers;

        public PSTNNumbersViewModel SelectedPSTNNumbers
        {
            get => selectedPSTNNumbers;
            set
            {
                if (Equals(selectedPSTNNumbers, value)) return;
                selectedPSTNNumbers = value;
                Changed();
            }
        }
        private PSTNNumbersViewModel selectedPSTNNumbers;

        /// <inheritdoc />
        public PhoneAudioViewModel(CyviVex.ECAPI.IEcapiClient client, CallViewModel cvm)
            : base(cvm)
        {
            this.ecapiCallInterface = new EcapiCallInterface(client);
        }

        public void OnCallChanged()
        {
            // HasDialInfo is set to true before the fetch is queued, which makes the fetch happen
            // once at a time. It is reset if the fetch fails, so a later call update retries.
            if (Call?.HasDialInfo == true && HasDialInfo == false)
            {
                HasDialInfo = true;
                // need to do the following on the main thread
                Application.Current.Dispatcher.InvokeAsync(async () =>
                {
                    try
                    {
                        await GetDialInfo();
                    }
                    catch (Exception ex)
                    {
                        // Any failure, including one from the request, is logged and swallowed
                        // inside the queued work, so it never reaches the caller of OnCallChanged.
                        Log.Error(ex, "Failed to load conference dial info");
                        HasDialInfo = false;
                    }
                });
            }
        }

        public async Task GetDialInfo()
        {
            ConferenceDialInfo dialInfo = await ecapiCallInterface.ConferenceDialInfo(CallId);
            // Numbers are grouped by CountryCode, with one view model per country holding its
            // numbers, then sorted by Name. For example, numbers with codes GB, US and GB give two
            // entries.
            PSTNNumbers = dialInfo.MeetingPSTNNumbers.GroupBy(num => num.CountryCode).Select(n =>
                new PSTNNumbersViewModel(n.Key, n.ToList())).OrderBy(n => n.Name).ToList();

            // A default is chosen only when nothing is selected, so a user's choice survives a
            // later refetch.
            if (SelectedPSTNNumbers is null)
            {
                // Example: locale en-GB splits into en and GB, so the entry whose Code is GB is
                // chosen. A locale like fr has one part and falls back to US, and with no US entry
                // the selection stays null.
                var split = CyviVex.Controls.L10n.L10n.SystemLocale.Name.Split(new char[] { '-' });
                var selectedPSTN = (split.Length == 2) ? this.PSTNNumbers.FirstOrDefault(n => n.Code == split[1]) : null;
                if (selectedPSTN is null) selectedPSTN = this.PSTNNumbers.FirstOrDefault(n => n.Code == "US");
                this.SelectedPSTNNumbers = selectedPSTN;
            }
        }

        public ICommand ChangeAudioModeCommand => new AsyncCommand(async p =>
        {
            // The parameter is cast straight to bool, so a non-boolean parameter throws; the value
            // is sent as the VoIP flag for this call.
            bool useVoIP = (bool)p;
            await ecapiCallInterface.SetPhoneAudioMode(CallId, useVoIP);
        });

        public ICommand ChangeDialInCountryCommand => new BasicCommand(p =>
        {
            // Parameters of any other type, including null, are ignored.
            if (!(p is PSTNNumbersViewModel pst)) return;
            SelectedPSTNNumbers = pst;
        });

        public async Task EnsureDialInfo()
        {
            // Only awaits the server request and does not refetch, so PSTNNumbers changes only
            // through GetDialInfo.
            await ecapiCallInterface.ConferenceEnsureDialInfo(CallId);
        }
    }
}
