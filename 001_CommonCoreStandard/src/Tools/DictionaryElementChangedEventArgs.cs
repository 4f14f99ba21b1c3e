/*
 * Event data carrying the key and value of a dictionary entry that changed; both are fixed at
 * construction.
 */
using System;

namespace Common.CoreStandard.Tools
{
	public class DictionaryElementChangedEventArgs<TKey, TValue>:EventArgs
	{
		public TKey Key { get; }
		public TValue Value { get; }

		public DictionaryElementChangedEventArgs(TKey key, TValue value)
		{
			Key = key;
			Value = value;
		}
	}
}
