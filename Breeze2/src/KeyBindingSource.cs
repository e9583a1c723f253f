using Serilog;


namespace Breeze2 {
    /// <summary>
    /// Where did the key binding event come from?
    /// It cannot come from one of the search views, since those do their own keyboard input handling.
    /// </summary>
    public enum KeyBindingSource {
        /// <summary>
        /// None is the default, for a key binding that has no particular source.
        /// </summary>
        None,
        Omnisearch,
        Omnibox,
        SidebarButton,
        List,
        CallRoot,
        GroupDetailEdit,
        ForwardMessage
    }
}
