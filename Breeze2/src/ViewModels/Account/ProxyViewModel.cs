/*
 * Two view models back a proxy settings window. ProxyViewModel takes in setup state snapshots and
 * keeps the latest proxy section. Once proxy support is reported, it opens the window or brings it
 * to the front, builds a ProxySettingsViewModel when the window loads and drops it when the window
 * closes. The child holds the editable mode, address, port, auth type and credentials, and raises
 * change notifications for every derived property and command that reads a changed field, so its
 * SaveCommand is enabled only while the settings are both dirty and valid. Saving runs the
 * parent's SaveCommand, which writes credentials to a native keystore and then sends the settings
 * through the settings interface. Newer snapshots reach the child through Update, which sets or
 * clears the shown error and the suggested auth type.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.Utils;
using Breeze2.Views.Account;
using Serilog;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;


namespace Breeze2.ViewModels.Account
{
    /// <summary>
    /// Every setter here returns early on an unchanged value; otherwise it notifies the property
    /// itself plus each dependent property and command, so the view re-reads SaveCommand and
    /// re-evaluates whether it can run.
    /// </summary>
    public class ProxySettingsViewModel : ChildViewModel<ProxyViewModel>
    {
        /// <summary>
        /// Ends the busy state two seconds after a save starts, even if no Working status ever
        /// arrives. It is started and stopped only by OnUpdatingSettingsChanged, and its Tick
        /// handler is attached at the end of the constructor.
        /// </summary>
        private readonly DispatcherTimer _updateTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(2)
        };

        private AsyncCommand _parentSaveCommand;

        /// <summary>
        /// Tagged as proxied from the parent's SaveCommand; SaveCommand awaits it directly, so it
        /// has to be set before a save runs.
        /// </summary>
        [ProxiedFromParent("SaveCommand")]
        public AsyncCommand ParentSaveCommand
        {
            get { return _parentSaveCommand; }
            private set
            {
                if (Equals(_parentSaveCommand, value)) return;
                _parentSaveCommand = value;
                Changed("ParentSaveCommand");
            }
        }

        private bool _updatingSettings;

        /// <summary>
        /// True from the start of a save until Update sees a Working status or the timer ticks. The
        /// setter runs OnUpdatingSettingsChanged before notifying, so the timer is already in step
        /// when the view reacts.
        /// </summary>
        public bool UpdatingSettings
        {
            get { return _updatingSettings; }
            private set
            {
                if (_updatingSettings == value) return;
                _updatingSettings = value;
                OnUpdatingSettingsChanged();
                Changed("UpdatingSettings");
            }
        }

        private void UpdateTick(object sender, EventArgs args)
        {
            UpdatingSettings = false;
        }

        /// <summary>
        /// Runs only on a real change of the flag, so Start is reached only on a false-to-true
        /// transition and Stop on the reverse.
        /// </summary>
        public void OnUpdatingSettingsChanged()
        {
            if (UpdatingSettings)
            {
                _updateTimer.Start();
            }
            else
            {
                _updateTimer.Stop();
            }
        }

        /// <summary>
        /// Each read builds a fresh command whose predicate requires both SettingsDirty and
        /// SettingsValid; setters that affect either raise Changed("SaveCommand") so the view
        /// fetches the new one.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                                              {
                                                  // Set this *before* (as opposed to after) the 
                                                  // save command is allowed to complete. That way 
                                                  // we avoid the short delay in which executing 
                                                  // the save command allows executing it again 
                                                  // (because it's an async command).
                                                  UpdatingSettings = true;
                                                  // Clearing the flag before the await makes the
                                                  // predicate false while the parent save is in
                                                  // flight; any edit made meanwhile sets it back to
                                                  // true and allows another save.
                                                  SettingsDirty = false;
                                                  await ParentSaveCommand.ExecuteAsync(null);
                                              },
                    a => SettingsDirty && SettingsValid);
            }
        }

        /// <summary>
        /// Order matters: reading stored credentials marks the settings dirty, and the final reset
        /// only happens when the context has settings. Example: a null context plus stored
        /// credentials leaves SettingsDirty true, so a valid form can be saved at once.
        /// </summary>
        public ProxySettingsViewModel(ProxyViewModel parent, string credentialsKey, ProxyContextSection context)
            : base(parent)
        {
            string username;
            string password;
            if (ProxyViewModel.ReadCredentials(credentialsKey, out username, out password))
            {
                // This'll set SettingsDirty = true, which in turn allows the
                // settings to be saved.
                Username = username;
                Password = password;
            }

            // Only a settled failure is shown initially; Pending and Working leave ProxyError
            // null. Unlike Update, HaveError is not raised here.
            var status = context?.Status;
            if (status != null)
            {
                if (status.Result != ECAPIProxyStatus.Pending &&
                    status.Result != ECAPIProxyStatus.Working)
                {
                    PrivateProxyError = status.Result;
                }
            }

            // Disabled maps to NoProxy, enabled with an empty URL to SystemSettings, anything else
            // to Manual. Address is assigned in every mode, so AddressProblem always reflects the
            // stored URL, Empty for an empty one.
            var settings = context?.Settings;
            if (settings != null)
            {
                if (!settings.Enabled)
                {
                    Mode = ProxyMode.NoProxy;
                }
                else if (string.IsNullOrEmpty(settings.Url))
                {
                    Mode = ProxyMode.SystemSettings;
                }
                else
                {
                    Mode = ProxyMode.Manual;
                }
                Address = settings.Url;
                
                // Port 0 leaves PortString empty, so Port is null and PortAcceptable false; port
                // 8080 becomes the text "8080".
                if (settings.Port != 0)
                {
                    PortString = $"{settings.Port}";
                }

                PrivateAuthType = settings.AuthType;

                // An empty or missing credentials id means the default credentials are in use.
                UseDefaultCredentials = string.IsNullOrEmpty(settings.CredentialsId);

                // Undoes the dirty flag set by every assignment above, so an unchanged window
                // starts with SaveCommand disabled.
                SettingsDirty = false;
            }

            _updateTimer.Tick += UpdateTick;
        }


        /// <summary>
        /// Called by the parent only while the window is open and the proxy section has changed. In
        /// NoProxy mode a failure result leaves ProxyError as it was. After the one-second wait,
        /// any non-null error raises HaveError, even if a different failure has replaced the first
        /// one.
        /// </summary>
        public async Task Update(ProxyContextSection context)
        {
            var status = context?.Status;
            if (status != null)
            {
                // When the proxy rejects every offered method, NTLM is suggested ahead of Basic if
                // both are supported; None means no specific change can be suggested.
                if (status.Result == ECAPIProxyStatus.NoSupportedAuthType)
                {
                    PrivateAuthTypeRequired = status.NtlmAuthSupported ? ProxyAuthType.Ntlm :
                                              status.BasicAuthSupported ? ProxyAuthType.Basic :
                                              ProxyAuthType.None;
                }
                else
                {
                    // Every result other than NoSupportedAuthType drops the suggestion, which also
                    // refreshes the localised text through OnPrivateAuthTypeRequiredChanged.
                    PrivateAuthTypeRequired = ProxyAuthType.None;
                }

                if (status.Result == ECAPIProxyStatus.Pending)
                {
                    PrivateProxyError = null;
                }
                else if (status.Result == ECAPIProxyStatus.Working)
                {
                    PrivateProxyError = null;
                    // A Working status ends the busy state at once, which also stops the timer.
                    UpdatingSettings = false;
                }
                else if (Mode != ProxyMode.NoProxy)
                {
                    PrivateProxyError = status.Result;
                    // The error is shown only if it is still set a second later; a following state
                    // update reporting Pending or Working clears it first, so brief errors
                    // never raise HaveError.
                    await Task.Delay(1000);
                    if (PrivateProxyError != null)
                    {
                        HaveError = true;
                    }
                }
            }
        }

        public ICommand ClearErrorCommand
        {
            get
            {
                // The local error is cleared only after the dismissal call completes, so if that
                // call throws, the error stays shown.
                return new AsyncCommand(async _ =>
                                              {
                                                  if (PrivateProxyError != null)
                                                  {
                                                      await _parent.DismissError(PrivateProxyError.Value);
                                                      PrivateProxyError = null;
                                                  }
                                              });
            }
        }

        public ICommand ApplyCorrectAuthTypeCommand
        {
            get
            {
                // Copies the suggested type into the chosen one and marks the settings dirty so
                // the user can save it. Example: required Ntlm, chosen Basic gives chosen Ntlm and
                // SaveCommand enabled. The dismissal always names NoSupportedAuthType, whatever
                // error is currently held.
                return new AsyncCommand(async _ =>
                {
                    if (PrivateAuthType != AuthTypeRequired)
                    {
                        PrivateAuthType = AuthTypeRequired;
                        SettingsDirty = true;
                    }

                    if (PrivateProxyError != null)
                    {
                        await _parent.DismissError(ECAPIProxyStatus.NoSupportedAuthType);
                        PrivateProxyError = null;
                    }
                });
            }
        }

        private ECAPIProxyStatus? _proxyError;

        /// <summary>
        /// Writable only inside this class; ProxyError is its read-only mirror, which is why both
        /// names are notified.
        /// </summary>
        private ECAPIProxyStatus? PrivateProxyError
        {
           get { return _proxyError; }
           set
           {
               if (_proxyError == value) return;
               _proxyError = value;
               Changed("ProxyError");
               OnPrivateProxyErrorChanged();
               Changed("PrivateProxyError");
           }
        }

        /// <summary>
        /// Only clears HaveError; setting it is left to Update after its delay.
        /// </summary>
        public void OnPrivateProxyErrorChanged()
        {
            if (PrivateProxyError == null)
            {
                HaveError = false;
            }
        }

        private ProxyAuthType _authTypeRequired;

        /// <summary>
        /// Same pattern as PrivateProxyError: AuthTypeRequired is its public read-only view, and
        /// each change relabels the localised title and description.
        /// </summary>
        private ProxyAuthType PrivateAuthTypeRequired
        {
            get { return _authTypeRequired; }
            set
            {
                if (_authTypeRequired == value) return;
                _authTypeRequired = value;
                Changed("AuthTypeRequired");
                OnPrivateAuthTypeRequiredChanged();
                Changed("PrivateAuthTypeRequired");
            }
        }

        /// <summary>
        /// Any required type other than NTLM, including None, is described with the Basic
        /// wording.
        /// </summary>
        public void OnPrivateAuthTypeRequiredChanged()
        {
            var authName = AuthTypeRequired == ProxyAuthType.Ntlm
                ? "proxy_authentication_ntlm_option"
                : "proxy_authentication_basic_option";
            var name = L10niseDirectly(authName);
            SetL10nValues("proxy_authenticationChangeRequired_title", name);
            SetL10nValues("proxy_authenticationChangeRequired_description", name);
        }

        public ECAPIProxyStatus? ProxyError
        {
            get { return PrivateProxyError; }
        }

        public ProxyAuthType AuthTypeRequired
        {
            get { return PrivateAuthTypeRequired; }
        }

        private bool _haveError;
        /// <summary>
        /// True only after an error has outlasted Update's one-second wait; it goes false whenever
        /// the error is cleared.
        /// </summary>
        public bool HaveError
        {
            get
            {
                return _haveError;
            }
            private set
            {
                if (_haveError == value) return;
                _haveError = value;
                Changed("HaveError");
            }
        }

        private bool _settingsDirty;
        /// <summary>
        /// The public setter lets commands and edits mark or clear pending changes; raising
        /// SaveCommand makes the view pick up a command whose predicate reads the new value.
        /// </summary>
        public bool SettingsDirty
        {
            get { return _settingsDirty; }
            set
            {
                if (_settingsDirty == value) return;
                _settingsDirty = value;
                Changed("SaveCommand");
                Changed("SettingsDirty");
            }
        }

        /// <summary>
        /// Example: SystemSettings with Basic auth, no default credentials and an empty username
        /// gives false; NoProxy gives true whatever the address or port.
        /// </summary>
        public bool SettingsValid
        {
            get
            {
                if (Mode == ProxyMode.NoProxy)
                {
                    // We don't care what the rest of the settings say.
                    return true;
                }
                if (Mode == ProxyMode.SystemSettings)
                {
                    // Yes! - we do not care about address or port here.
                    return CredentialsAcceptable;
                }
                return PortAcceptable && AddressAcceptable && CredentialsAcceptable;
            }
        }

        private bool _useDefaultCredentials;
        /// <summary>
        /// Changed only by ChangeUseDefaultCredentialsCommand or the constructor.
        /// CredentialsAcceptable treats it as enough for any auth type other than None, while
        /// DisableUsernameAndPasswordFields honours it only under Ntlm.
        /// </summary>
        public bool UseDefaultCredentials
        {
            get { return _useDefaultCredentials; }
            private set
            {
                if (_useDefaultCredentials == value) return;
                _useDefaultCredentials = value;
                Changed("ChangeUseDefaultCredentialsCommand");
                Changed("CredentialsAcceptable");
                Changed("SettingsValid");
                Changed("SaveCommand");
                Changed("DisableUsernameAndPasswordFields");
                Changed("UseDefaultCredentials");
            }
        }
        public ICommand ChangeUseDefaultCredentialsCommand
        {
            get
            {
                // Flips the choice and marks the settings dirty, so the toggle alone is enough to
                // enable saving if the rest is valid.
                return new BasicCommand(_ =>
                {
                    UseDefaultCredentials = !UseDefaultCredentials;
                    SettingsDirty = true;
                });
            }
        }

        private string _username;

        /// <summary>
        /// The comparison is ordinal, so a change of letter case alone counts as a change and marks
        /// the settings dirty.
        /// </summary>
        public string Username
        {
            get { return _username; }
            set
            {
                if (string.Equals(_username, value, StringComparison.Ordinal)) return;
                _username = value;
                Changed("UsernameAcceptable");
                Changed("CredentialsAcceptable");
                Changed("SettingsValid");
                Changed("SaveCommand");
                OnUsernameChanged();
                Changed("Username");
            }
        }

        public void OnUsernameChanged()
        {
            SettingsDirty = true;
        }

        private string _password;

        public string Password
        {
            get { return _password; }
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal)) return;
                _password = value;
                Changed("PasswordAcceptable");
                Changed("CredentialsAcceptable");
                Changed("SettingsValid");
                Changed("SaveCommand");
                OnPasswordChanged();
                Changed("Password");
            }
        }
        public void OnPasswordChanged()
        {
            SettingsDirty = true;
        }

        public bool UsernameAcceptable
        {
            get
            {
                // Lifted comparisons on a null Username yield false, so null is rejected; lengths
                // 1 through 255 pass and 256 fails.
                return 0 < Username?.Length && Username?.Length < 256;
            }
        }

        public bool PasswordAcceptable
        {
            get
            {
                // Same rule as the username: non-null and 1 to 255 characters.
                return 0 < Password?.Length && Password?.Length < 256;
            }
        }

        /// <summary>
        /// Credentials are not needed when the effective auth type is None, which includes
        /// NoProxy mode, or when default credentials are chosen.
        /// </summary>
        private bool CredentialsAcceptable
        {
            get
            {
                if (AuthType == ProxyAuthType.None)
                {
                    return true;
                }

                if (UseDefaultCredentials)
                {
                    return true;
                }

                return UsernameAcceptable && PasswordAcceptable;
            }
        }

        /// <summary>
        /// Starts at NoProxy, so a window with no stored settings begins valid. AuthType and the
        /// credential flags are notified here because they depend on the mode.
        /// </summary>
        private ProxyMode _mode = ProxyMode.NoProxy;
        public ProxyMode Mode
        {
            get { return _mode; }
            private set
            {
                if (_mode == value) return;
                _mode = value;
                Changed("SettingsValid");
                Changed("SaveCommand");
                Changed("NoProxy");
                Changed("NeedAddress");
                Changed("AuthType");
                Changed("CredentialsAcceptable");
                Changed("NeedAuthDetails");
                Changed("AllowDefaultCredentials");
                Changed("DisableUsernameAndPasswordFields");
                Changed("Mode");
            }
        }

        public ICommand ChangeModeCommand
        {
            get
            {
                // The parameter must be a boxed ProxyMode; null or any other type is ignored and
                // nothing is marked dirty.
                return new BasicCommand(m =>
                {
                    if (!(m is ProxyMode)) return;
                    var mode = (ProxyMode)m;
                    Mode = mode;
                    SettingsDirty = true;
                });
            }
        }

        public bool NoProxy
        {
            get { return Mode == ProxyMode.NoProxy; }
        }

        public bool NeedAddress
        {
            get { return Mode == ProxyMode.Manual; }
        }

        /// <summary>
        /// The chosen type starts as Ntlm and survives mode changes; only AuthType masks it as None
        /// in NoProxy mode.
        /// </summary>
        private ProxyAuthType _authType = ProxyAuthType.Ntlm;

        public ProxyAuthType PrivateAuthType
        {
            get { return _authType; }
            private set
            {
                if (_authType == value) return;
                _authType = value;
                Changed("AuthType");
                Changed("CredentialsAcceptable");
                Changed("SettingsValid");
                Changed("SaveCommand");
                Changed("NeedAuthDetails");
                Changed("AllowDefaultCredentials");
                Changed("DisableUsernameAndPasswordFields");
                Changed("PrivateAuthType");
            }
        }

        public ProxyAuthType AuthType
        {
            // In NoProxy mode the effective type is always None, while the chosen type is
            // kept for when a proxy is enabled again.
            get { return Mode == ProxyMode.NoProxy ? ProxyAuthType.None : PrivateAuthType; }
        }

        public ICommand ChangeAuthTypeCommand
        {
            get
            {
                // As with ChangeModeCommand, a parameter that is not a ProxyAuthType is ignored.
                return new BasicCommand(at =>
                {
                    if (!(at is ProxyAuthType)) return;
                    var authType = (ProxyAuthType) at;
                    PrivateAuthType = authType;
                    SettingsDirty = true;
                });
            }
        }

        public bool NeedAuthDetails
        {
            get { return AuthType != ProxyAuthType.None; }
        }

        public bool AllowDefaultCredentials
        {
            // Default credentials are offered only for Ntlm, and DisableUsernameAndPasswordFields
            // below needs this as well as the user's choice.
            get { return AuthType == ProxyAuthType.Ntlm; }
        }

        public bool DisableUsernameAndPasswordFields
        {
            get { return AllowDefaultCredentials && UseDefaultCredentials; }
        }

        /// <summary>
        /// Starts empty, so Port is null until a value is typed or loaded.
        /// </summary>
        private string _portString = "";

        public string PortString
        {
            get { return _portString; }
            set
            {
                if (string.Equals(_portString, value, StringComparison.Ordinal)) return;
                _portString = value;
                Changed("Port");
                Changed("PortAcceptable");
                Changed("SettingsValid");
                Changed("SaveCommand");
                OnPortStringChanged();
                Changed("PortString");
            }
        }

        public void OnPortStringChanged()
        {
            SettingsDirty = true;
        }

        public int? Port
        {
            get
            {
                int result;
                // int.TryParse accepts surrounding whitespace and a sign, so " 8080 " gives 8080
                // and "-5" gives -5; text outside the int range gives null.
                return int.TryParse(PortString, out result) ? result : (int?) null;
            }
        }

        public bool PortAcceptable
        {
            get
            {
                int port;
                // A null Port fails the lifted comparison, so the accepted range is 1 to 65535:
                // "443" passes, while "0" and "65536" fail.
                return 0 < Port &&
                       0 < (port = Port.GetValueOrDefault()) &&
                       port < 65536;
            }
        }

        public void OnAddressChanged()
        {
            SettingsDirty = true;
            if (string.IsNullOrEmpty(Address))
            {
                AddressProblem = ProxyAddressProblem.Empty;
            }
            else
            {
                var uri = AsUri(Address) ?? AsUri("http://" + Address);

                if (uri == null)
                {
                    AddressProblem = ProxyAddressProblem.HorriblyMangled;
                }
                else if (uri.Scheme != "http" && uri.Scheme != "https")
                {
                    AddressProblem = ProxyAddressProblem.WrongProtocol;
                }
                else
                {
                    var address = uri.AbsoluteUri.Trim('/');
                    const int max = 256;
                    // The colon and the port text count toward the limit. A null PortString makes
                    // the lifted sum null and the comparison false.
                    if (address.Length + 1 + PortString?.Length >= max)
                    {
                        AddressProblem = ProxyAddressProblem.TooLong;
                    }
                    else
                    {
                        // Set before AddressProblem, so the FullAddress notification raised by
                        // that setter already sees the new value. When there is a problem, the
                        // last good value is kept but hidden by FullAddress.
                        FullAddressPrivate = address;
                        AddressProblem = ProxyAddressProblem.NoProblem;
                    }
                }
            }
        }

        private static Uri AsUri(string path)
        {
            try
            {
                return new Uri(path);
            }
            catch (UriFormatException)
            {
                return null;
            }
        }

        public enum ProxyAddressProblem
        {
            NoProblem,
            Empty,
            TooLong,
            HorriblyMangled,
            WrongProtocol
        }

        /// <summary>
        /// OnAddressChanged runs only from the Address setter, so until Address is first assigned,
        /// AddressAcceptable reports true.
        /// </summary>
        private ProxyAddressProblem _proxyAddressProblem = ProxyAddressProblem.NoProblem;
        public ProxyAddressProblem AddressProblem
        {
            get { return _proxyAddressProblem; }
            private set
            {
                if (_proxyAddressProblem == value) return;
                _proxyAddressProblem = value;
                Changed("AddressAcceptable");
                Changed("SettingsValid");
                Changed("SaveCommand");
                Changed("FullAddress");
                Changed("AddressProblem");
            }
        }

        public bool AddressAcceptable
        {
            get { return AddressProblem == ProxyAddressProblem.NoProblem; }
        }

        private string _address;

        public string Address
        {
            get { return _address; }
            set
            {
                if (string.Equals(_address, value, StringComparison.Ordinal)) return;
                _address = value;
                OnAddressChanged();
                Changed("Address");
            }
        }

        private string _fullAddress;

        private string FullAddressPrivate
        {
            get { return _fullAddress; }
            set
            {
                if (string.Equals(_fullAddress, value, StringComparison.Ordinal)) return;
                _fullAddress = value;
                Changed("FullAddress");
                Changed("FullAddressPrivate");
            }
        }

        public string FullAddress
        {
            // Callers get null rather than a stale address whenever the current text has a
            // problem, which is what the parent's SaveCommand sends in that case.
            get { return AddressProblem == ProxyAddressProblem.NoProblem ? FullAddressPrivate : null; }
        }

        public ICommand ShowHelpCommand
        {
            get
            {
                // The help link is a localised string, so each language can point to its own page.
                return new AsyncCommand(async _ =>
                {
                    var url = L10niseDirectly("proxy_support_url");
                    await ProcessSpawner.OpenLink("virtual-background help", url, dismissFocus: true);
                });
            }
        }
    }

    /// <summary>
    /// Owns the window and the keystore access, and turns the child's fields into one SetProxy
    /// call.
    /// </summary>
    public class ProxyViewModel : EcapiViewModel<SetupStateSection>
    {
        /// <summary>
        /// Keystore id under which the username and password are stored; the child reads from it
        /// and Creds returns it for Basic, and for Ntlm without default credentials.
        /// </summary>
        public static readonly string CbreezeCredentials = "CyviVex.Breeze2.ProxySettings";

        #region keystore

        // Returns 0 on success or an error code otherwise.
        [DllImport("CyviVex.Adjunct.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int keystore_write_password_w(string id, string username, string password);

        // Returns 0 on success or an error code otherwise.
        [DllImport("CyviVex.Adjunct.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int keystore_read_password_w(string id, [Out] char[] username_buf, int username_buf_len, [Out] char[] password_buf, int password_buf_len);

        /// <summary>
        /// Null username or password is written as an empty string. A failure is only logged, so
        /// the caller goes on to send the settings anyway.
        /// </summary>
        protected static void WriteCredentials(string credName, string username, string password)
        {
            var creds = keystore_write_password_w(credName, username ?? "", password ?? "");
            if (creds != 0)
            {
                Log.Warning($"Failed to save proxy credentials. Error is {creds}.");
            }
        }

        /// <remarks>arraySize is the number of characters in each array; the arrays are supposed to be
        /// big enough to hold the entire username and password strings.</remarks>
        public static bool ReadCredentials(string credName, out string username, out string password, int arraySize = 1024)
        {
            // Both buffers share one size, passed to the native call as their capacity; 1024 by
            // default.
            var userBuf = new char[arraySize];
            var passBuf = new char[arraySize];
            var keystore = keystore_read_password_w(credName, userBuf, arraySize, passBuf, arraySize);
            if (keystore == 0)
            {
                // Text is taken up to the first NUL, so a buffer holding "user" followed by NULs
                // gives "user"; with no NUL, the whole array is used.
                username = new string(userBuf.TakeWhile(c => c != '\0').ToArray());
                password = new string(passBuf.TakeWhile(c => c != '\0').ToArray());
                return true;
            }

            Log.Warning($"Failed to read from the keystore: returned {keystore}");
            // On failure both outputs are null, which is why the child's constructor leaves its
            // fields untouched in that case.
            username = password = null;
            return false;
        }
        #endregion

        public ProxyViewModel(IEcapiClient client, IActionReceiver actionReceiver)
            : base(client)
        {
            _ecapiSettingsInterface = new EcapiSettingsInterface(client);
            _actionReceiver = actionReceiver;
            // _supported stays false until a capabilities event reports proxy support, and until
            // then CreateWindow does nothing.
            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
        }

        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities e)
        {
            _supported = e.Proxy;
        }

        private readonly IActionReceiver _actionReceiver;
        private readonly IEcapiSettingsInterface _ecapiSettingsInterface;
        private bool _supported;
        private SLWindow _window;
        private WindowController _windowController;

        private ProxySettingsViewModel _proxySettingsViewModel;
        public ProxySettingsViewModel ProxySettingsViewModel
        {
            get { return _proxySettingsViewModel; }
            private set
            {
                if (Equals(_proxySettingsViewModel, value)) return;
                _proxySettingsViewModel = value;
                Changed("ProxySettingsViewModel");
            }
        }

        public async Task DismissError(ECAPIProxyStatus error)
        {
            // Forwards to the settings interface, so the child never talks to it directly.
            await _ecapiSettingsInterface.DismissProxyError(error);
        }


        private bool _haveChanged = true;
        public bool SettingsHaveChanged
        {
            get { return _haveChanged; }
            private set
            {
                if (_haveChanged == value) return;
                _haveChanged = value;
                Changed("SettingsHaveChanged");
            }
        }

        /// <summary>
        /// Get the credentials name corresponding to an auth type. None auth returns a null
        /// credentials name; NTLM with default creds returns an empty one.
        /// </summary>
        private static string Creds(ProxyAuthType type, bool defaultCreds = true)
        {
            switch (type)
            {
                case ProxyAuthType.None:
                    return null;
                // Basic ignores defaultCreds and always uses the stored credentials name; unknown
                // values fall through to null like None.
                case ProxyAuthType.Basic:
                    return CbreezeCredentials;
                case ProxyAuthType.Ntlm:
                    return defaultCreds ? "" : CbreezeCredentials;
                default:
                    return null;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                // Reads the child's current values at run time. Outside Manual mode the address
                // sent is empty, and a missing port is sent as 0. Credentials are written only
                // when Creds gives a non-empty name. Example: NoProxy makes AuthType None, so the
                // name is null, nothing is written, and SetProxy receives null. Ntlm with default
                // credentials sends "" without writing.
                return new AsyncCommand(async _ =>
                {
                    var settingsViewModel = ProxySettingsViewModel;
                    if (settingsViewModel == null) return;
                    var proxyEnabled = settingsViewModel.Mode != ProxyMode.NoProxy;
                    var manualAddress = settingsViewModel.Mode == ProxyMode.Manual ? settingsViewModel.FullAddress : "";
                    var port = settingsViewModel.Port ?? 0;
                    var credentials = Creds(settingsViewModel.AuthType, settingsViewModel.UseDefaultCredentials);
                    if (!string.IsNullOrEmpty(credentials))
                    {
                        WriteCredentials(credentials, settingsViewModel.Username, settingsViewModel.Password);
                    }

                    await _ecapiSettingsInterface.SetProxy(proxyEnabled, manualAddress, port, credentials, settingsViewModel.AuthType);
                });
            }
        }


        /// <summary>
        /// A second call only brings the open window to the front. The window's DataContext is this
        /// object; the child view model is created later, on Loaded.
        /// </summary>
        public void CreateWindow()
        {
            if (_supported == false)
            {
                return;
            }

            if (_window != null)
            {
                _windowController.State = AppWindowState.Foreground;
                return;
            }

            _window = new ProxyWindow {DataContext = this};

            _windowController = BreezeWindowController.CreateWindow(AppWindowType.ProxySettings,
                                                                AppWindowState.Foreground, _window);
            _windowController.IsResizeable = false;
            BreezeWindowController.SetPosition(
                AppWindowType.ProxySettings,
                new WindowPosition
                {
                    HorizontalCenter = true,
                    VerticalCenter = true,
                    RelativeToWindow = AppWindowType.Main
                });

            _window.Loaded += WindowLoaded;
            _window.Closed += WindowClosed;

            _window.Show();

            _window.Activate();
        }

        private void WindowLoaded(object sender, EventArgs e)
        {
            // Built from the latest snapshot seen, even one consumed before the window opened, so
            // the fields open prefilled.
            ProxySettingsViewModel = new ProxySettingsViewModel(this, CbreezeCredentials, _lastContext);
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            CloseWindow();
        }

        /// <summary>
        /// Returns early when no window is open, so the Closed handler and Dispose can both call
        /// it. The handlers are removed before DestroyWindow, so any Closed event raised by that
        /// call does not reach WindowClosed again.
        /// </summary>
        private void CloseWindow()
        {
            if (_window == null)
            {
                return;
            }

            ProxySettingsViewModel = null;

            _window.Loaded -= WindowLoaded;
            _window.Closed -= WindowClosed;
            BreezeWindowController.DestroyWindow(AppWindowType.ProxySettings);
            _windowController = null;
            _window = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed;

        /// <summary>
        /// The _disposed flag makes repeated calls no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            if (disposing)
            {
                // Default clean-up is to ensure the window is closed. 
                CloseWindow();
            }
        }

        private ProxyContextSection _lastContext; 
        /// <summary>
        /// Only snapshots with a higher counter are taken. The child is updated only while it
        /// exists and the proxy section differs by Equals. _lastContext is stored either way, and
        /// Counter is advanced only after Update returns, including its one-second wait on a
        /// failure.
        /// </summary>
        protected override async Task ConsumeStateImpl(SetupStateSection state)
        {
            if (state.Counter > Counter)
            {
                if (ProxySettingsViewModel != null && !Equals(_lastContext, state.Proxy))
                {
                    await ProxySettingsViewModel.Update(state.Proxy);
                }
                _lastContext = state.Proxy;
                Counter = state.Counter;
            }
        }
    }
}
