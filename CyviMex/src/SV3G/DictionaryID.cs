/*
 * Gives read-only dictionary access to items keyed by the ID each item carries, while only code in
 * the same assembly can add through Add; BaseID fixes an ID at construction and prints it as
 * "ID:value".
 */
using System.Collections;
using System.Collections.Generic;

namespace CyviMex.SV3G {
	public class DictionaryID<T_ID, T> : IReadOnlyDictionary<T_ID, T> where T : IID<T_ID> {
		private readonly Dictionary<T_ID, T> Items;

		public DictionaryID(int _capacity) { Items = new Dictionary<T_ID, T>(_capacity); }

		public IEnumerator<KeyValuePair<T_ID, T>> GetEnumerator() { return Items.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public int Count => Items.Count;

		public bool ContainsKey(T_ID key) { return Items.ContainsKey(key); }

		public bool TryGetValue(T_ID key, out T value) {	return Items.TryGetValue(key, out value); }

		public IEnumerable<T_ID> Keys => Items.Keys;

		public IEnumerable<T> Values => Items.Values;

		public T this[T_ID key] => Items[key];

		/// <summary>
		/// The key comes from the item itself, so a second item with an existing ID makes
		/// Dictionary.Add throw ArgumentException.
		/// </summary>
		internal void Add(T _item) { Items.Add(_item.ID, _item); }
	}

	public abstract class BaseID<T> : IID<T> {
		protected BaseID(T _ID) {
			ID = _ID;
		}

		public T ID { get; }

		public override string ToString() { return string.Format("ID:{0}", ID); }
	}
}
