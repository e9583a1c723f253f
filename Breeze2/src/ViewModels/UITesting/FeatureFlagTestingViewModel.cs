/*
 * Supplies the fixed list of feature flags shown in a testing panel, pairing each display name
 * with the endpoint capability it targets.
 */
using System.Collections.ObjectModel;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.UITesting {
    public class FeatureFlagTestingViewModel : TestingViewModel {
        /// <summary>
        /// Built once per instance with thirteen entries in display order, each starting with
        /// Enabled null. The property has no setter, but as an ObservableCollection its contents
        /// can still be added to or removed, and bound lists are notified through
        /// CollectionChanged.
        /// </summary>
        public ObservableCollection<FeatureFlag> Flags { get; } = new ObservableCollection<FeatureFlag>() {
            new FeatureFlag("Broadcast groups", ECAPIEndpointCapability.EnableBroadcastingSettingsForChatGroupsV1),
            new FeatureFlag("Enable upgrade license message V1 (end of 45-min meeting)", ECAPIEndpointCapability.EnableAppDisplayUpgradeLicenceMessageV1),
            new FeatureFlag("Enable talking whilst muted warning V1", ECAPIEndpointCapability.EnableTalkingWhilstMutedWarningV1),
            new FeatureFlag("Enable blocking individual users", ECAPIEndpointCapability.EnableBlockIndividualUserImsV1),
            new FeatureFlag("Show suggested contacts", ECAPIEndpointCapability.EnableDisplaySuggestedContactsOnTodayTabV1),
            new FeatureFlag("Meeting invite copy", ECAPIEndpointCapability.EnableAppMeetingInviteCopy),
            new FeatureFlag("Mark as unread", ECAPIEndpointCapability.AppMarkChatUnreadV1),
            new FeatureFlag("Future meetings", ECAPIEndpointCapability.AppShowFutureMeetingsV1),
            new FeatureFlag("Conversation archiving", ECAPIEndpointCapability.EnableSupportArchivingOfChats),
            new FeatureFlag("Connect calendar", ECAPIEndpointCapability.EnableConnectCalendarV1),
            new FeatureFlag("Connect Google calendar", ECAPIEndpointCapability.EnableAppConnectCalendarV2Google),
            new FeatureFlag("Cross-org invitations", ECAPIEndpointCapability.EnableCrossOrgInvitesV1),
            new FeatureFlag("Cross-org groups", ECAPIEndpointCapability.EnableCrossOrgGroupsV1),
        };
    }
}
