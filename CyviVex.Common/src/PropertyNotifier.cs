/*
 * Base for view models that raise PropertyChanged, with a way to react when a property of another
 * notifying object changes: either re-raise named properties of this object or run an action.
 * Registrations are stored by source property name, then by source object, and one weak
 * PropertyChangedEventManager subscription per pair feeds ProxiedPropertyHasChanged, which runs
 * every handler listed for that pair.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CyviVex.Common
{
	public class PropertyNotifier : INotifyPropertyChanged
	{
		private Dictionary<string, Dictionary<object, List<ProxyHandler>>> _proxies;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills in the caller's name, so a property setter can call Changed()
		/// with no argument.
		/// </summary>
		protected virtual void Changed( [CallerMemberName] string property = null )
		{
			PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( property ) );
		}

		private Dictionary<string, Dictionary<object, List<ProxyHandler>>> Proxies
		{
			get
			{
				// Built on first use, so objects that never proxy allocate nothing.
				if ( _proxies == null )
					_proxies = new Dictionary<string, Dictionary<object, List<ProxyHandler>>>();
				return _proxies;
			}
		}

		protected void ProxyPropertyChanged( INotifyPropertyChanged source, string sourceProperty, params string[] targetProperties )
		{
			AddHandlers( source, sourceProperty, targetProperties.Select( p => new ProxyHandler { DependentProperty = p } ).ToList() );
		}

		protected void Subscribe( INotifyPropertyChanged source, string sourceProperty, Action action )
		{
			AddHandlers( source, sourceProperty, new List<ProxyHandler> { new ProxyHandler { CustomAction = action } } );
		}

		private void AddHandlers( INotifyPropertyChanged source, string sourceProperty, List<ProxyHandler> handlers)
		{
			Dictionary<object, List<ProxyHandler>> sourceHandlers;

			if ( !Proxies.TryGetValue( sourceProperty, out sourceHandlers ) )
				sourceHandlers = Proxies[sourceProperty] = new Dictionary<object, List<ProxyHandler>>();

			List<ProxyHandler> existingHandlers;

			if ( sourceHandlers.TryGetValue( source, out existingHandlers ) )
				handlers.AddRange( existingHandlers );

			sourceHandlers[source] = handlers;

			// The weak event manager does not keep source alive for this object's sake. A handler
			// is added on the first call for a source and property; it runs the whole list.
			if ( existingHandlers == null )
				PropertyChangedEventManager.AddHandler(source, ProxiedPropertyHasChanged, sourceProperty);
		}

		private void ProxiedPropertyHasChanged( object sender, PropertyChangedEventArgs args )
		{
			Dictionary<object, List<ProxyHandler>> proxiedSource;

			// A null name, meaning all properties changed, triggers nothing here.
			if ( args.PropertyName == null || !Proxies.TryGetValue( args.PropertyName, out proxiedSource ) )
				return;

			List<ProxyHandler> proxyHandlers;

			if ( !proxiedSource.TryGetValue(sender, out proxyHandlers))
				return;

			foreach (var ph in proxyHandlers)
			{
				// A handler with an action runs only the action; otherwise it re-raises its
				// dependent property.
				if ( ph.CustomAction != null )
					ph.CustomAction?.Invoke();

				else
					Changed( ph.DependentProperty );
			}
		}

		private class ProxyHandler
		{
			public Action CustomAction { get; set; }

			public string DependentProperty { get; set; }
		}
	}
}
