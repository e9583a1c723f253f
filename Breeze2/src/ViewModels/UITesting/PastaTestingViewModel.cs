/*
 * Holds values the testing window forces: network error, hidden signup, a user error, a variant
 * number, quiesced state and a disconnect delay. Each setter ignores an equal value and otherwise
 * raises Changed. The commands turn UI parameters into these properties, and the disconnect
 * command calls the debug interface.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CyviVex.ECAPI.Enums;
using CyviVex.Common;

namespace Breeze2.ViewModels.UITesting
{
    public class PastaTestingViewModel : TestingViewModel
    {
        public ICommand ForceShowPlusMenuHintCommand { get => new AsyncCommand(_ => Task.CompletedTask); }

        private bool _forcedNetworkError = false;

        public bool ForcedNetworkError
        {
            get { return _forcedNetworkError; }
            set
            {
                if (_forcedNetworkError == value) return;
                _forcedNetworkError = value;
                Changed("ForcedNetworkError");
            }
        }

        private bool _forcedHideABSignup = false;
        
        public bool ForcedHideABSignup
        {
            get { return _forcedHideABSignup; }
            set 
            {
                if (_forcedHideABSignup == value) return;
                _forcedHideABSignup = value;
                Changed("ForcedHideABSignup");
            }
        }

        // null means no user error is set!
        private ProvisioningPastaError? _userError = null;

        public ProvisioningPastaError? UserError
        {
            get { return _userError; }
            set
            {
                if (_userError == value) return;
                _userError = value;
                Changed("UserError");
            }
        }
        /// <summary>
        /// A ProvisioningPastaError other than Success is stored. Success, null or any other
        /// parameter type clears the value to null, so Success is never stored.
        /// </summary>
        public ICommand ChangeUserErrorCommand
        {
            get
            {
                return
                    new BasicCommand(param =>
                    {
                        if (param is ProvisioningPastaError error && error != ProvisioningPastaError.Success)
                        {
                            UserError = error;
                        }
                        else UserError = null;
                    });
            }
        }

        private int? _forcedVariant = null;

        public int? ForcedVariant
        {
            get { return _forcedVariant; }
            set
            {
                if (_forcedVariant == value) return;
                _forcedVariant = value;
                Changed("ForcedVariant");
            }
        }

        /// <summary>
        /// A null parameter clears the variant. Any other parameter is cast to string and parsed:
        /// "3" gives 3 and "abc" gives null. A non-string parameter makes the cast throw.
        /// </summary>
        public ICommand ChangeVariantCommand
        {
            get
            {
                return
                    new BasicCommand(param =>
                    {
                        if (param is null)
                            ForcedVariant = null;
                        else
                        {
                            string? new_new_variant = (string?)param;
                            if (Int32.TryParse(new_new_variant, out int parsed))
                            {
                                ForcedVariant = parsed;
                            }
                            else ForcedVariant = null;
                        }
                    });
            }
        }

        private bool _quiesced = false;
        
        public bool Quiesced
        {
            get => _quiesced;

            set
            {
                if (_quiesced == value)
                    return;
                _quiesced = value;
                Changed("Quiesced");
            }
        } 

        /// <summary>
        /// Kept as text for a text input binding; it is parsed only when the disconnect runs.
        /// </summary>
        private string _disconnectSeconds = "30";

        public string DisconnectSeconds
        {
            get { return _disconnectSeconds; }
            set
            {
                // Ordinal comparison, so texts that differ only in case still count as a change.
                if (string.Equals(_disconnectSeconds, value, StringComparison.Ordinal)) return;
                _disconnectSeconds = value;
                Changed("DisconnectSeconds");
            }
        }

        /// <summary>
        /// Text that cannot be parsed falls back to 30 seconds, so "" or "x" gives 30 and "10"
        /// gives 10. Negative values such as "-5" parse and are passed on as they are.
        /// </summary>
        public ICommand DisconnectCommand
        {
            get
            {
                return 
                    new AsyncCommand(async (_) =>
                    {
                        if (!int.TryParse(DisconnectSeconds, out int seconds))
                        {
                            seconds = 30;
                        }
                        // The base class creates the debug interface on first use.
                        await Debug.Disconnect(seconds);
                    });
            }
        }
    }
}
