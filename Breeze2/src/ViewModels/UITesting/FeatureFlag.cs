/*
 * Represents one feature-flag row for testing: a fixed display name and endpoint capability, plus
 * an Enabled override that the row's ChangeCommand sets from a FeatureFlagOverrideStatus.
 */
using System.Windows;
using System.Windows.Input;
using Breeze2.Controller;
using CyviVex.Common;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.UITesting {
    public class FeatureFlag : TestingViewModel {
        public FeatureFlag(string name, ECAPIEndpointCapability capability) {
            Name = name;
            Capability = capability;
        }
        
        public  string                 Name       { get; }
        public  ECAPIEndpointCapability Capability { get; }
        
        private bool? enabled;
        /// <summary>
        /// Nullable, so besides true and false it can hold no value, and it starts null.
        /// ChangeCommand leaves the mapping from override status to this value to
        /// TestingWindowViewModel.OverrideStatusToBool.
        /// </summary>
        public bool? Enabled {
            get => enabled;
            set {
                if (enabled == value) return;
                enabled = value;
                Changed(nameof(Enabled));
            }
        }

        public ICommand ChangeCommand => new BasicCommand(param => {
            Enabled = TestingWindowViewModel.OverrideStatusToBool((FeatureFlagOverrideStatus)param);
        });
    }
}
