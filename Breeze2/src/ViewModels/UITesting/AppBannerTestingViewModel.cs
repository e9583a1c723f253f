/*
 * Holds an optional app banner and an optional policing state for a testing panel, each null until
 * chosen through its set command.
 */
using System.Windows.Input;
using CyviVex.Common;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.UITesting {
    public class AppBannerTestingViewModel : TestingViewModel {
        private ECAPIAppBanner? banner;
        public ECAPIAppBanner? Banner {
            get => banner;
            set {
                if (banner == value) return;
                banner = value;
                Changed(nameof(Banner));
            }
        }

        private PolicingState? policingState;
        public PolicingState? PolicingState {
            get => policingState;
            set {
                if (policingState == value) return;
                policingState = value;
                Changed(nameof(PolicingState));
            }
        }
        
        /// <summary>
        /// A direct unbox cast, so a null parameter throws here and the banner cannot be cleared
        /// back to null through this command.
        /// </summary>
        public ICommand SetStateCommand => new BasicCommand(param => { Banner = (ECAPIAppBanner)param; });
        public ICommand ApplyBannerCommand => new BasicCommand(_ => {
            
        });
        
        /// <summary>
        /// Unlike SetStateCommand, the as-cast yields null for a null or mismatched parameter,
        /// which clears PolicingState instead of throwing.
        /// </summary>
        public ICommand SetPolicingStateCommand => new BasicCommand(param => { PolicingState = (param as PolicingState?); });
        public ICommand ApplyPolicingStateCommand => new BasicCommand(_ => {
            
        });
    }
}
