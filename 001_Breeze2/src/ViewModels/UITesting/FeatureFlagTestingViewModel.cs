using System.Collections.ObjectModel;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.UITesting {
    /// <summary>
    /// The fixed list of capabilities the screen can override. Adding a flag means adding an entry
    /// here with its display name and capability.
    /// </summary>
    public class FeatureFlagTestingViewModel : TestingViewModel {
        /// <summary>
        /// Display names need not match capability names, e.g. "Future meetings" maps to
        /// CALENDAR_V1.
        /// </summary>
        public ObservableCollection<FeatureFlag> Flags { get; } = new ObservableCollection<FeatureFlag>() {
            new FeatureFlag("Broadcast groups", ECAPIEndpointCapability.BROADCAST_V1),
            new FeatureFlag("Enable upgrade license message V1 (end of 45-min meeting)", ECAPIEndpointCapability.UPGRADE_LICENSE_MESSAGE_V1),
            new FeatureFlag("Enable talking whilst muted warning V1", ECAPIEndpointCapability.TALKING_WHILST_MUTED_WARNING_V1),
            new FeatureFlag("Enable blocking individual users", ECAPIEndpointCapability.BLOCK_MESSAGE_USER_V1),
            new FeatureFlag("Show suggested contacts", ECAPIEndpointCapability.CONTACT_SUGGESTIONS_V1),
            new FeatureFlag("Meeting invite copy", ECAPIEndpointCapability.CALENDAR_LOCATION_COPY_V1),
            new FeatureFlag("Mark as unread", ECAPIEndpointCapability.MARK_AS_UNREAD_V1),
            new FeatureFlag("Future meetings", ECAPIEndpointCapability.CALENDAR_V1),
            new FeatureFlag("Conversation archiving", ECAPIEndpointCapability.CHAT_ARCHIVE_V1),
            new FeatureFlag("Connect calendar", ECAPIEndpointCapability.CALENDAR_INTEGRATION_V1),
            new FeatureFlag("Connect Google calendar", ECAPIEndpointCapability.GSUITE_AUTH_V1),
            new FeatureFlag("Cross-org invitations", ECAPIEndpointCapability.CHAT_CROSSMEETCHAT_PROFILE_V1),
            new FeatureFlag("Cross-org groups", ECAPIEndpointCapability.CROSSORG_GROUP_V1),
        };
    }
}
