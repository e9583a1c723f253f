/*
 * Keeps a transformed copy of a source ObservableCollection: each source item is transformed on
 * construction, and each later source change is replayed at the same positions. The source's event
 * keeps a reference to this object while subscribed.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace CyviVex.Common
{
	public class ObservableCollectionTransformer<T, U> : ObservableCollection<U>
	{
		private readonly Func<T, U> _transform;
		private readonly ObservableCollection<T> _source;

		public ObservableCollectionTransformer( ObservableCollection<T> source, Func<T, U> transform )
		{
			_source = source;
			_transform = transform;

			foreach ( var item in _source )
				Add( _transform( item ) );

			_source.CollectionChanged += HandleSourceChanged;
		}

		private void HandleSourceChanged( object sender, NotifyCollectionChangedEventArgs eventArgs )
		{
			switch ( eventArgs.Action )
			{
				case NotifyCollectionChangedAction.Add:
					for ( var i = 0; i < eventArgs.NewItems.Count; i++ )
						Insert( eventArgs.NewStartingIndex + i, _transform( ( T )eventArgs.NewItems[i] ) );
					break;
				case NotifyCollectionChangedAction.Move:
					Move( eventArgs.OldStartingIndex, eventArgs.NewStartingIndex );
					break;
				case NotifyCollectionChangedAction.Replace:
					var index = eventArgs.OldStartingIndex;
					// Re-transforms the new source item at that position instead of using the
					// event's item list.
					SetItem( index, _transform( _source[index] ) );
					break;
				case NotifyCollectionChangedAction.Remove:
					// Removes one item, matching the single-item events ObservableCollection
					// raises.
					RemoveAt( eventArgs.OldStartingIndex );
					break;
				case NotifyCollectionChangedAction.Reset:
					Clear();
					break;
			}
		}
	}
}
