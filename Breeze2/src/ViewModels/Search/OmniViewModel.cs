/*
 * Assembles the search screen: it creates one OmniDispatcher and passes it into the
 * SearchViewModel, which the SearchResultsViewModel then wraps. Capability changes update whether
 * cross-org duologues are allowed, and that flag sets or clears the extra no-results tip.
 */
using System.Diagnostics;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Utils;
using Breeze2.ViewModels.ChatList;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Search
{
    public class OmniViewModel : ViewModel 
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private bool _crossOrgDuologuesAllowed;

        public OmniViewModel(IEcapiContactInterface ecapiContactInterface, IActionReceiver actionReceiver, SearchReason reason, 
            ECAPISearchType type = ECAPISearchType.Omni, int size = 20, bool inCall = false)
        {
            var dispatcher = new OmniDispatcher(actionReceiver, type, inCall, reason);
        
            SearchViewModel = new SearchViewModel(dispatcher, ecapiContactInterface, type, size)
            {
                SearchReason = reason
            };

            SearchResultsViewModel = new SearchResultsViewModel(SearchViewModel, actionReceiver);

            // The static event holds its handlers' targets weakly, so this subscription does not
            // keep the view model alive.
            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
        }

        void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities e)
        {
            // Reads the cross-org invites capability from each broadcast; the setter ignores
            // repeated values.
            CrossOrgDuologuesAllowed = e.Get(ECAPIEndpointCapability.EnableCrossOrgInvitesV1);
        }

        bool CrossOrgDuologuesAllowed
        {
            get { return _crossOrgDuologuesAllowed; }

            set
            {
                if (_crossOrgDuologuesAllowed == value) return;

                // The field is stored before OnCrossOrgDuologuesAllowedChanged because that method
                // reads the property.
                _crossOrgDuologuesAllowed = value;
                OnCrossOrgDuologuesAllowedChanged();
                Changed("CrossOrgDuologuesAllowed");
            }
        }

        /// <summary>
        /// The tip key is set only when cross-org duologues are allowed and the search type is
        /// Omni; otherwise it is cleared to null.
        /// </summary>
        public void OnCrossOrgDuologuesAllowedChanged()
        {
            bool showTip = CrossOrgDuologuesAllowed && SearchViewModel.SearchType == ECAPISearchType.Omni;
            SearchResultsViewModel.NoResultsExtraTextKey = showTip ? "searchResults_none_inviteTip_crossOrg" : null;
        }

        public SearchViewModel SearchViewModel { get; }

        public SearchResultsViewModel SearchResultsViewModel { get; }
    }
}
