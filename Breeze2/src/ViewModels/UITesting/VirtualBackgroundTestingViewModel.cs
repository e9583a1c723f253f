/*
 * Holds virtual background states that the testing UI can force. Each setter ignores an equal
 * value and otherwise raises Changed. FeatureFlag has three states and is set from an override
 * command.
 */
using CyviVex.Common;
using CyviVex.ECAPI;
using System.Windows.Input;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.UITesting
{
    public class VirtualBackgroundTestingViewModel : TestingViewModel
    {
        private bool _overriding = false;
        private bool _initialised = false;
        private bool _processedFirstFrame = false;
        private bool _notCapable = false;
        private bool _failedSanityCheck = false;
        /// <summary>
        /// null means no override is set; true or false forces the flag.
        /// </summary>
        private bool? _featureFlag = null;

        public bool Overriding
        {
            get { return _overriding; }

            set
            {
                if (_overriding == value) return;
                _overriding = value;
                Changed("Overriding");
            }
        }

        public bool Initialised
        {
            get { return _initialised; }

            set
            {
                if (_initialised == value) return;
                    _initialised = value;
                Changed("Initialised");
            }
        }

        public bool ProcessedFirstFrame
        {
            get { return _processedFirstFrame; }

            set
            {
                if (_processedFirstFrame == value) return;
                    _processedFirstFrame = value;
                Changed("ProcessedFirstFrame");
            }
        }

        public bool NotCapable
        {
            get { return _notCapable; }

            set
            {
                if (_notCapable == value) return;
                _notCapable = value;
                Changed("NotCapable");
            }
        }

        public bool FailedSanityCheck
        {
            get { return _failedSanityCheck; }

            set
            {
                if (_failedSanityCheck == value) return;
                _failedSanityCheck = value;
                Changed("FailedSanityCheck");
            }
        }

        public bool? FeatureFlag
        {
            get { return _featureFlag; }

            set
            {
                // Compares through the getter, which reads the same field.
                if (FeatureFlag == value) return;
                _featureFlag = value;
                Changed("FeatureFlag");
            }
        }

        /// <summary>
        /// Applies the same mapping as OverrideStatusToBool, written inline: NoOverride gives null,
        /// Enabled gives true, and any other value gives false.
        /// </summary>
        public ICommand ChangeFeatureFlagCommand
        {
            get
            {
                return
                    new BasicCommand(param =>
                    {
                        // The parameter must be a boxed FeatureFlagOverrideStatus, otherwise the
                        // cast throws.
                        var status = (FeatureFlagOverrideStatus)param;
                        if (status == FeatureFlagOverrideStatus.NoOverride)
                        {
                            FeatureFlag = null;
                        }
                        else
                        {
                            FeatureFlag = status == FeatureFlagOverrideStatus.Enabled;
                        }
                    });
            }
        }
    }
}
