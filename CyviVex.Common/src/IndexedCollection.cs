/*
 * An ObservableCollection that keeps a dictionary from each item's key, given by the supplied
 * function, to its position, so lookups by key need no scan. Every change rebuilds that index
 * unless a batch is open; the Update methods open a batch, make many inserts and removals, then
 * close it to rebuild once and raise Item[] and Count notifications. While a batch is open the
 * index still holds positions from before it, so those methods pick indices that stay valid
 * against that map.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Serilog;

namespace CyviVex.Common
{
	public class IndexedCollection<TItem, TKey> : ObservableCollection<TItem>
	{
		public static readonly string IndexerName = "Item[]";
		public static readonly string CountString = "Count";

		readonly Func<TItem, TKey> _keyFunc;

		/// <summary>
		/// Key to position in Items; rebuilt by Reindex and stale while _batched is true.
		/// </summary>
		readonly Dictionary<TKey, int> _index = new Dictionary<TKey, int>();

		bool _batched;

		public IndexedCollection(Func<TItem, TKey> keyFunc)
		{
			_keyFunc = keyFunc;
		}

		public void UpdateMoveToTop(
			IEnumerable<TItem> newItems,
			int? maxItems = null,
			Func<TItem, int> indexer = null,
			IEnumerable<TKey> toRemove = null )
		{
			Batch( true );
			// Indices come from the pre-batch index and are removed highest first, so each removal
			// leaves the lower ones in place; keys at 1 and 4 are removed as 4, then 1.
			var toRemoveIndexes = newItems.Select( Key ).Concat( toRemove ?? new List<TKey>() ).Select( IndexOfKey ).Where( index => index != -1 ).Distinct().OrderByDescending( index => index );
			foreach ( var index in toRemoveIndexes.ToList() )
				RemoveAt( index );
			if ( indexer != null )
			{
				// Inserting in ascending target order lets each item land at its requested slot; a
				// slot past the end falls back to appending.
				foreach ( var item in newItems.OrderBy( i => indexer( i ) ) )
				{
					var index = indexer( item );

					try
					{
						Insert( index, item );
					}
					catch ( ArgumentOutOfRangeException )
					{
						Add( item );
					}
				}
			}
			else
			{
				// Each item goes to position 0, so newItems A then B ends as B, A at the top.
				foreach ( var item in newItems )
					Insert( 0, item );
			}
			if ( maxItems.HasValue )
			{
				while ( Count > maxItems.Value )
					RemoveAt( Count - 1 );
			}
			Batch( false );
		}

		public void UpdateInPlace( IEnumerable<TItem> newItems, bool set = true )
		{
			var removeItems = new List<TItem>();
			var addedItems = false;
			Batch( true );
			foreach ( var member in newItems )
			{
				// Existing positions stay valid because this loop only appends; a key repeated
				// within newItems is appended twice and makes the closing Reindex throw.
				if ( ContainsKey( Key( member ) ) )
				{
					if ( set )
						SetItem( IndexOfKey( Key( member ) ), member );
				}
				else
				{
					Add( member );
					addedItems = true;
				}
			}
			foreach ( var index in removeItems.Select( member => IndexOfKey( Key( member ) ) ).Where( index => index != -1 ).OrderByDescending( index => index ) )
				RemoveAt( index );
			// With no additions positions are unchanged, so the rebuild and the Item[] and Count
			// notifications are skipped.
			Batch( false, addedItems );
		}

		public void UpdateInPlaceRemoveOld( IEnumerable<TItem> newItems )
		{
			Batch( true );
			var addedItems = false;
			foreach ( var member in newItems )
			{
				var key = this.Key( member );
				if ( !ContainsKey( key ) )
				{
					Add( member );
					addedItems = true;
				}
			}
			var ids = newItems.Select( i => Key( i ) ).ToList();
			// Only items present before the batch can be missing from newItems, so their pre-batch
			// index entries are still correct.
			foreach ( var index in this.Items.Where( i => !ids.Contains( Key( i ) ) ).Select( i => _index[Key( i )] ).OrderByDescending( i => i ).ToList() )
			{
				RemoveAt( index );
				addedItems = true;
			}
			Batch( false, addedItems );
		}

		public void Batch(bool batch, bool reindexRequired = true)
		{
			_batched = batch;
			if (!batch&&reindexRequired)
			{
				Reindex();
				OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
				OnPropertyChanged(new PropertyChangedEventArgs(CountString));
			}
		}

		public void Replace(TKey key, TItem item)
		{
			this.SetItem(IndexOfKey(key), item);
		}

		public bool ContainsKey(TKey key)
		{
			return _index.ContainsKey(key);
		}

		public bool Contains(TItem item)
		{
			return this.ContainsKey(this.Key(item));
		}

		public TItem Lookup(TKey key)
		{
			if (_index.ContainsKey(key))
			{
				return (Items[_index[key]]);
			}
			throw new KeyNotFoundException($"Key {key} not found in collection");
		}

		public bool TryLookup(TKey key, out TItem result)
		{
			if (_index.ContainsKey(key))
			{
				result = Items[_index[key]];
				return true;
			}
			result = default(TItem);
			return false;
		}

		/// <summary>
		/// A null key returns -1 instead of reaching the dictionary, which rejects null keys.
		/// </summary>
		public int IndexOfKey(TKey key)
		{
			if (key != null && _index.ContainsKey(key))
			{
				return _index[key];
			}
			return -1;
		}

		public bool RemoveByKey(TKey key)
		{
			if (!_index.ContainsKey(key))
			{
				return false;
			}
			RemoveAt(_index[key]);
			return true;
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (!_batched)
				Reindex();
			base.OnCollectionChanged(e);
		}

		protected TKey Key(TItem element)
		{
			return this._keyFunc(element);
		}

		/// <summary>
		/// Throws on the first repeated key after logging it, leaving the index partly rebuilt.
		/// </summary>
		void Reindex()
		{
			_index.Clear();
			var counter = 0;
			foreach (var item in Items)
			{
				var key = Key(item);

				if (_index.ContainsKey(key))
				{
					Log.Error( $"Duplicate key {key} whilst reindexing" );
					throw new InvalidOperationException( "duplicate key in IndexedCollection" );
				}
				_index[key] = counter++;
			}
		}
	}
}
