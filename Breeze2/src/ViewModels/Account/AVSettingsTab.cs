/*
 * Two tabs of the AV settings view; AVSettings is the default.
 */
namespace Breeze2.ViewModels.Account {
    public enum AVSettingsTab {
        AVSettings,
        VirtualBackground
    }
}
