using System.Collections;
using System.Collections.Generic;

namespace Pulp
{
	/// <summary>
	/// This class can be useful to make an IEnumerable read only, in order to assure that it cannot be modified.
	/// It also allows to cast back to generic ICollection or IEnumerable.
	/// </summary>
	public class ReadOnlyCollection<T> : ICollection<T>
	{
		ICollection<T> source;

		public ReadOnlyCollection (ICollection<T> source)
		{
			this.source = source;
		}

		public int Count { get { return source != null ? source.Count : 0; } }
		public bool IsReadOnly { get { return true; } }

		/// <summary>
		/// Every mutating member throws InvalidOperationException, while IsReadOnly reports true.
		/// </summary>
		public void Add(T item) { throw new System.InvalidOperationException("ReadOnlyCollection.Add(item)"); }
		public void Clear() { throw new System.InvalidOperationException("ReadOnlyCollection.Clear()"); }
        public bool Contains(T item) { return source != null && source.Contains(item); }
        public void CopyTo(T[] array, int arrayIndex) { if (source != null) source.CopyTo(array, arrayIndex); }
        public bool Remove(T item) { throw new System.InvalidOperationException("ReadOnlyCollection.Remove(item)"); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public IEnumerator<T> GetEnumerator() { return (source != null) ? source.GetEnumerator() : EmptyEnumerator(); }

		IEnumerator<T> EmptyEnumerator()
        {
            yield break;
        }
	}
}
