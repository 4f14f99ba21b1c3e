/*
 * Changes the underlying Items list directly, without per-item events, then raises one Count,
 * indexer and Reset notification, so bound views refresh once per batch.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Common.CoreStandard.Tools
{
	/// <summary>
	/// An ObservableCollection that changes many items with one Reset notification.
	/// </summary>
	public class ObservableCollectionFast<T> : ObservableCollection<T>
	{
		public ObservableCollectionFast()
		{
		}

		public ObservableCollectionFast(IEnumerable<T> collection) : base(collection)
		{
		}

		public void Reset(IEnumerable<T> range)
		{
			// A null range empties the collection, and copying before clearing lets range be this
			// collection.
			var items = range?.ToList() ?? new List<T>();
			Items.Clear();
			foreach (var item in items)
				Items.Add(item);
			notifyReset();
		}

		public void AddRangeTop(IEnumerable<T> range)
		{
			// Increasing indexes keep the range's order at the top: [a,b] added above [x] gives
			// [a,b,x].
			var index = 0;
			foreach (var item in range.ToList())
				Items.Insert(index++, item);
			notifyReset();
		}

		public void AddRangeBottom(IEnumerable<T> range, bool notify)
		{
			foreach (var item in range.ToList())
				Items.Add(item);
			// With notify false, views see the new items only at a later reset.
			if (notify)
				notifyReset();
		}

		private void notifyReset()
		{
			OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}
}
