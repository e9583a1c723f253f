/*
 * Setting keys as integers numbered by position from 0, with no explicit values.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPISettingKey : int
    {
        /// <summary>
        /// SuppressPlusMenuHint is 0; inserting or reordering a member renumbers every later key.
        /// </summary>
        SuppressPlusMenuHint,
        ChatWallpaper,
        LastOpenTab,
        ShownBackgroundedMessage,
        WindowPlacement,
        PreMeetingCountry,
        ShownSenseSplash,
        SenseEnabled,
        ProxySettings,
        WindowState,
        SelectedConv,
        ShownScreenPermissions,
        MacRejoinMeetingHack,
        MacProvokedScreenPermissions,
        MobileCheckedDeferredLink,
        LastForegroundTime,
        HomeTabCustomBackground,
        MacWindowStartsHidden,
        AlwaysShowDebugOptions,
        VirtualBackgroundConfig,
        DismissedMobileAdvert,
        DismissedCalendarBanner,
        AutoDownloadEnabled,
        /// <summary>
        /// Last key, value 23; a key appended after it takes 24 without disturbing existing ones.
        /// </summary>
        MacDarkModeAppearance,
    }
}
