/*
 * Mirrors marked properties of a parent view model onto a child through reflection and relays
 * parent change notifications. At construction each marked property is copied once from the
 * parent, and the child then listens weakly to every parent property change. Each notification
 * runs every registered handler in the order added: the proxy handler re-copies a mapped property,
 * and Subscribe handlers call their action for one property name. The child type's mapping is
 * built once and cached in a static table shared by every instance of this closed generic type.
 */
namespace Breeze2.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using CyviVex.Common;

    public class ChildViewModel<T> : ViewModel, IWeakEventListener where T : INotifyPropertyChanged
    {
        protected T _parent;

        /// <summary>
        /// Keyed by child type, and each inner map is keyed by parent property name.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<string, ProxyProperty>> _proxied =
            new Dictionary<Type, Dictionary<string, ProxyProperty>>();

        private Dictionary<string, ProxyProperty> GetProxiedAttributes(Type t)
        {
            if (_proxied.TryGetValue(t, out Dictionary<string, ProxyProperty> proxyPropCollection))
            {
                return proxyPropCollection;
            }

            // The empty map is stored before scanning, so the cache entry exists even when the
            // scan then throws for a missing parent property.
            var props = _proxied[t] = new Dictionary<string, ProxyProperty>();

            foreach (PropertyInfo pi in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!(pi.GetCustomAttribute(typeof(ProxiedFromParentAttribute)) is ProxiedFromParentAttribute proxiedAttribute))
                {
                    continue;
                }

                string name = proxiedAttribute.ParentName ?? pi.Name;
                // Only public parent properties are matched, while child properties may be
                // non-public.
                PropertyInfo other = typeof(T).GetProperty(name);
                if (other == null)
                {
                    throw new ArgumentException($"Proxied property '{name}' not found on type {typeof(T)}");
                }

                // Two child properties naming the same parent property collide here, and the later
                // one wins.
                props[name] = new ProxyProperty() { Child = pi, Parent = other };
            }

            return props;
        }

        /// <summary>
        /// Filled by field initialisers before the constructor body runs, so SetupProxying can add
        /// to it.
        /// </summary>
        private readonly List<PropertyChangedEventHandler> _handlers = new List<PropertyChangedEventHandler>();
        public ChildViewModel(T parent)
        {
            // With no parent, nothing is copied, no handler is added and no listener is
            // registered.
            if (parent == null)
            {
                return;
            }

            this._parent = parent;
            this.SetupProxying(this.GetType());

            // The empty property name registers for changes to every parent property, and the weak
            // manager does not keep this child alive.
            PropertyChangedEventManager.AddListener(this._parent, this, string.Empty);
        }

        private void SetupProxying(Type ourType)
        {
            var props = GetProxiedAttributes(ourType);

            void SetProxyValue(PropertyInfo childProp, PropertyInfo parentProp)
            {
                if (this._parent == null)
                {
                    return;
                }

                // The parent value is assigned as is, so the child property must accept the parent
                // property's type.
                object parentValue = parentProp.GetValue(this._parent);
                childProp.SetValue(this, parentValue);
                // A proxied auto-property has no setter of its own that notifies, so the copy is
                // announced here, with the properties that depend on it.
                if (childProp.SetMethod.IsDefined(typeof(CompilerGeneratedAttribute)))
                {
                    Changed(childProp.Name);
                }
                foreach (var dependent in childProp.GetCustomAttributes<NotifyPropertyChangedForAttribute>())
                {
                    Changed(dependent.PropertyName);
                }
            }

            void OnParentPropChanged(object s, PropertyChangedEventArgs e)
            {
                // A null or empty name re-copies every mapped property; otherwise only parent names
                // in the map are acted on, and others are ignored.
                if (string.IsNullOrEmpty(e.PropertyName))
                {
                    foreach (var kvp in props.OrderByDescending(p => p.Key))
                    {
                        SetProxyValue(kvp.Value.Child, kvp.Value.Parent);
                    }
                }
                else if (props.TryGetValue(e.PropertyName, out ProxyProperty proxied))
                {
                    SetProxyValue(proxied.Child, proxied.Parent);
                }
            }

            // here we want to go highest to lowest alphabetically
            foreach (var kvp in props.OrderByDescending(p => p.Key))
            {
                SetProxyValue(kvp.Value.Child, kvp.Value.Parent);
            }

            this._handlers.Add(OnParentPropChanged);
        }

        protected void Subscribe(Action<string> action, string propertyName)
        {
            void OnParentPropChanged(object s, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == propertyName)
                {
                    action(propertyName);
                }
            }

            // Each call adds a further handler, and repeated calls for the same name run the
            // action once per call.
            this._handlers.Add(OnParentPropChanged);
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            var eArgs = e as PropertyChangedEventArgs;
            foreach (var handler in this._handlers)
            {
                // The event arguments are passed on as they arrive.
                handler(sender, eArgs);
            }

            return true;
        }
    }
}
