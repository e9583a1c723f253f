/*
 * Holds proxy values for the testing UI: a support override, a status and a required auth type.
 * The status and auth type commands cast their parameter straight to the enum. The support command
 * maps its override status through OverrideStatusToBool, so NoOverride becomes null.
 */
using System.Windows.Input;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Common;
namespace Breeze2.ViewModels.UITesting
{
    public class ProxyTestingViewModel : TestingViewModel
    {
        /// <summary>
        /// Starts at Ntlm and is exposed through RequiredAuthType.
        /// </summary>
        ProxyAuthType _type = ProxyAuthType.Ntlm;

        private bool? _proxySupport = null;

        public bool? ProxySupport
        {
            get => _proxySupport;
            set
            {
                if (_proxySupport == value) return;
                _proxySupport = value;
                // Runs before the change notification, on each real change only.
                OnProxySupportChanged();
                Changed("ProxySupport");
            }
        }

        public ICommand ChangeProxySupportCommand
        {
            get
            {
                return
                    new BasicCommand(param =>
                    {
                        // The parameter must be a boxed FeatureFlagOverrideStatus: NoOverride
                        // gives null, Enabled gives true, and any other value gives false.
                        ProxySupport = TestingWindowViewModel.OverrideStatusToBool((FeatureFlagOverrideStatus)param);
                    });
            }
        }

        /// <summary>
        /// Starts as Pending until the status command sets it.
        /// </summary>
        ECAPIProxyStatus _state = ECAPIProxyStatus.Pending;

        public ECAPIProxyStatus Status
        {
            get => _state;

            set
            {
                if (_state == value)
                    return;
                _state = value;
                Changed("Status");
            }
        }
        public ICommand SetStatusCommand
        {
            get
            {
                return
                    new BasicCommand(param =>
                    {
                        // An unboxing cast, so any parameter that is not a boxed ECAPIProxyStatus
                        // throws.
                        Status = (ECAPIProxyStatus)param;
                    });
            }
        }

        public ProxyAuthType RequiredAuthType
        {
            get => _type;

            set
            {
                if (_type == value)
                    return;
                _type = value;
                Changed("RequiredAuthType");
            }
        }
        public ICommand SetAuthTypeCommand
        {
            get
            {
                return
                    new BasicCommand(param =>
                    {
                        RequiredAuthType = (ProxyAuthType)param;
                    });
            }
        }

        public ICommand SetErrorCommand { get => new BasicCommand(_ => { }); }

        public void OnProxySupportChanged()
        {
        }
    }
}
