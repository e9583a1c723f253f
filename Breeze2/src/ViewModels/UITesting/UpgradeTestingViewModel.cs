/*
 * Holds two forced upgrade overrides for the testing panel, each a nullable field behind a
 * property that raises a change notification only when the value really changes. The view sets
 * them through commands: the upgrade-status command keeps only an ECAPIUpgrade other than None,
 * and the Windows-version command maps a three-way override status through OverrideStatusToBool.
 * Each command property builds a new command on every read.
 */
using CyviVex.ECAPI.Enums;
using CyviVex.Common;
using System.Windows.Input;

namespace Breeze2.ViewModels.UITesting
{
    /// <summary>
    /// A null value in either field means no override is forced.
    /// </summary>
    public class UpgradeTestingViewModel : TestingViewModel
    {
        ECAPIUpgrade? _upgradeStatus = null;
        bool? _windowsVersionSupported = null;

        /// <summary>
        /// The nullable comparison checks both the null state and the value, so setting null twice
        /// raises no notification.
        /// </summary>
        public ECAPIUpgrade? UpgradeStatus
        {
            get => _upgradeStatus;
            set
            {
                if (_upgradeStatus == value) return;
                _upgradeStatus = value;
                Changed("UpgradeStatus");
            }
        }

        /// <summary>
        /// When set through the command below, NoOverride gives null, Enabled gives true and any
        /// other override status gives false.
        /// </summary>
        public bool? WindowsVersionSupported
        {
            get => _windowsVersionSupported;
            set
            {
                if (_windowsVersionSupported == value) return;
                _windowsVersionSupported = value;
                Changed("WindowsVersionSupported");
            }
        }


        public ICommand ChangeUpgradeStatusCommand
        {
            get
            {
                return
                    new BasicCommand(param =>
                    {
                        // Undefined, null or a non-enum parameter clears the forced upgrade
                        // status.
                        if (param is ECAPIUpgrade status && status != ECAPIUpgrade.None)
                        {
                            UpgradeStatus = status;
                        }
                        else UpgradeStatus = null;
                    });
            }
        }
        public ICommand ChangeWindowsVersionSupportedCommand
        { 
            get
            {
                return
                    new BasicCommand(param =>
                    {
                        // The direct cast throws if the parameter is not a
                        // FeatureFlagOverrideStatus. NoOverride becomes null.
                        WindowsVersionSupported = TestingWindowViewModel.OverrideStatusToBool((FeatureFlagOverrideStatus)param);
                    });
            }
        }
        public ICommand ForceUpgradeStatusCommand
        {
            get
            {
                return
                    new BasicCommand(param =>
                    {
                    });
            }
        }
    }
}
