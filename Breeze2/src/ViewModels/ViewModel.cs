/*
 *  Base Class for ViewModels, used primarily for L10n and JSON status
 */

using CyviVex.Common;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI;
using Breeze2.Utils;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Breeze2.ViewModels
{
    public abstract class ViewModel : PropertyNotifier, IL10n
    {
        /// <summary>
        /// Defaults to the shared L10n.Base instance. L10nise, SetL10nValues and L10nParams go
        /// through this field, while L10niseDirectly, L10niseDirectlyWithShortcut and L10niseBytes
        /// call L10n statically and ignore it.
        /// </summary>
        protected L10n _l10n = L10n.Base;
        public ViewModel()
        {
            // ItemStatus is computed from ItemStatusValues and has no setter of its own, so it is
            // tied to ItemStatusValues through ProxyPropertyChanged.
            ProxyPropertyChanged(this, "ItemStatusValues", new[] { "ItemStatus" });
        }

        public string L10nise(string key)
        {
            return _l10n.L10nise(key);
        }

        public string L10niseDirectly(string key, params object[] values)
        {
            return L10n.L10niseDirectly(key, values);
        }
        public string L10niseDirectlyWithShortcut(string key, String shortcut_key)
        {
            return L10n.L10niseDirectlyWithShortcut(key, shortcut_key);
        }

        public void SetL10nValues(string key, params object[] values)
        {
            _l10n.SetL10nValues(key, values);
        }

        public string L10niseBytes(long bytes)
        {
            return L10n.L10niseBytes(bytes);
        }

        public ObservableDictionary<string, L10nList> L10nParams
        {
            get { return _l10n.L10nParams; }
        }

        protected virtual Dictionary<string, dynamic> ItemStatusValues
        {
            get
            {
                // The default is an empty dictionary, so ItemStatus serialises to {} unless a
                // derived class overrides this.
                return new Dictionary<string, dynamic>();
            }
        }

        public string ItemStatus
        {
            get { return JsonConvert.SerializeObject(ItemStatusValues); }
        }
    }

    public abstract class EcapiViewModel<T> : ViewModel, IStateConsumer<T>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private long _Counter = -1;
        protected EcapiViewModel(IEcapiClient client)
        {
            // Each ECAPI view model gets its own L10n instance, so SetL10nValues and L10nParams
            // act on that instance rather than on the shared L10n.Base.
            _l10n = new L10n(false);
            Client = client;
        }

        protected IEcapiClient Client { get; }

        protected long Counter
        {
            get => this._Counter;
            set
            {
                // Change notification fires only when the value actually differs; the counter
                // starts at -1.
                if (this._Counter == value) return;
                this._Counter = value;
                this.Changed();
            }
        }

        public async Task ConsumeState(T state)
        {
            try
            {
                await ConsumeStateImpl(state);
            }
            catch (Exception e)
            {
                Exceptions.PrintException(e, "ConsumeStateImpl exception");
                throw;
            }
        }

        protected abstract Task ConsumeStateImpl(T state);
    }
}
