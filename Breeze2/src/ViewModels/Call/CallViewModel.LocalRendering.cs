using Breeze2.Controller.Actions;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Call
{
    /// <summary>
    /// What the client draws itself rather than the engine: the call's local rendering mask says
    /// whether the mute and recording indicators and the policing banners are left to the client.
    /// </summary>
    public partial class CallViewModel
    {
        private CallLocalRendering LocalRenderingMask => Call?.LocalRenderingMask ?? CallLocalRendering.Null;

        public bool LocalMuteIndicator => (LocalRenderingMask & CallLocalRendering.Mute) != 0;

        public bool LocalRecordingIndicator => (LocalRenderingMask & CallLocalRendering.Recording) != 0;

        public bool LocalPolicingBanners => (LocalRenderingMask & CallLocalRendering.PolicingState) != 0;

        /// <summary>
        /// The engine reports the share as sending only after the shared object was chosen, so the
        /// share border is refreshed again when it does, and when the share stops.
        /// async void because it is called from a property setter.
        /// </summary>
        public async void OnSharingContentChanged()
        {
            await Post(new RefreshShareBorderAction());
        }
    }
}
