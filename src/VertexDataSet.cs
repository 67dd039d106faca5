using System;
using System.Collections.Generic;

/**
 * A special set of {@link VertexData} implementation optimized to allow quick
 * range lookup/add/remove by indexing vertex ids.
 * 
 * Vertices are partitioned in chunks, where each chunk is an array of {@link VertexData}
 * sorted by their indices. The id range of each chunk can be modified by changing the
 * chunkSize parameter, given in the constructor:
 * - if chunkSize is set to 1, then the set is partitioned in ids ranges [0, 0], [1, 1], etc.;
 * - if chunkSize is set to 256 (the default), then the set is partitioned in ids ranges [0, 255], [256, 511] etc.
 * 
 * Note that chunks obviously overlap when there are missing vertices.
 */
public class VertexDataSet : ICollection<VertexData> {

	/// <summary>
	/// Ids 0 to 255 share chunk 0, ids 256 to 511 share chunk 1, and so on.
	/// </summary>
	public const int DEFAULT_CHUNK_SIZE = 256;

	private class IdComparator : IComparer<VertexData> {
		public int Compare(VertexData v1, VertexData v2) {
			return v1.id.CompareTo(v2.id);
		}
	};

	private int chunkSize;
	/// <summary>
	/// Kept in step with the chunk contents by every mutating method, so Count needs no scan.
	/// </summary>
	private int count;

	/// <summary>
	/// Chunk index (id / chunkSize) maps to that chunk's id-sorted array; SortedList keeps the
	/// chunks in id order, so enumeration yields ascending ids.
	/// </summary>
	private SortedList<int, ArraySortedSet<VertexData>> data;
	private IComparer<VertexData> idComparator = new IdComparator();

	public VertexDataSet(int chunkSize) {
		this.chunkSize = chunkSize;
		this.data = new SortedList<int, ArraySortedSet<VertexData>>();
	}

	public VertexDataSet() : this(DEFAULT_CHUNK_SIZE) {
	}

	public VertexDataSet(int chunkSize, IEnumerable<VertexData> vertices) : this(chunkSize) {
		UnionWith(vertices);
	}

	public VertexDataSet(IEnumerable<VertexData> vertices) : this(DEFAULT_CHUNK_SIZE, vertices) {
	}

	/* IEnumerable, IEnumerable<T> implementation */

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}

	public IEnumerator<VertexData> GetEnumerator() {
		foreach (ArraySortedSet<VertexData> chunk in data.Values) {
			int vCount = chunk.Count;
			for (int i = 0; i < vCount; i++) {
				yield return chunk[i];
			}
		}
	}

	/* ICollection, ICollection<T> implementation */

	public int Count {
		get {
			return count;
		}
	}

	public bool IsReadOnly {
		get {
			return false;
		}
	}

	public void Clear() {
		count = 0;
		foreach (ArraySortedSet<VertexData> chunk in data.Values) {
			chunk.Clear();
			chunk.TrimExcess();
		}
		data.Clear();
	}

	void ICollection<VertexData>.Add(VertexData v) {
		Add(v);
	}

	/** Add is done in O(log(n)) time average case, O(n) worst case (only one chunk) */
	public bool Add(VertexData v) {
		// Negative ids round toward zero, so with chunkSize 256 the ids -255 to 255 all land in
		// chunk 0.
		int i = v.id / chunkSize;
		ArraySortedSet<VertexData> chunk;
		if (!data.TryGetValue(i, out chunk)) {
			data.Add(i, chunk = new ArraySortedSet<VertexData>(idComparator));
		}
		if (chunk.Add(v)) {
			count++;
			return true;
		}
		return false;
	}

	/** Remove is done in O(log(n)) time average case, O(n) worst case (only one chunk) */
	public bool Remove(VertexData v) {
		int i = v.id / chunkSize;
		ArraySortedSet<VertexData> chunk;
		if (data.TryGetValue(i, out chunk) && chunk.Remove(v)) {
			if (chunk.Count == 0) {
				// Empty chunks are dropped so that data only holds non-empty arrays.
				data.Remove(i);
			}
			count--;
			return true;
		}
		return false;
	}

	/** Contains is done in O(log(n)) time average case, O(n) worst case (only one chunk) */
	public bool Contains(VertexData v) {
		int i = v.id / chunkSize;
		ArraySortedSet<VertexData> chunk;
		return data.TryGetValue(i, out chunk) && chunk.Contains(v);
	}

	/// <summary>
	/// No bounds check here; array must have Count free slots from arrayIndex.
	/// </summary>
	public void CopyTo(VertexData[] array, int arrayIndex) {
		foreach (VertexData v in this) {
			array[arrayIndex] = v;
			arrayIndex++;
		}
	}

	/* ISet implementation */

	public void ExceptWith(IEnumerable<VertexData> other) {
		if (Object.ReferenceEquals(other, this)) {
			Clear();
		} else {
			foreach (VertexData v in other) {
				Remove(v);
			}
		}
	}

	public void IntersectWith(IEnumerable<VertexData> other) {
		if (Object.ReferenceEquals(other, this)) {
			return;
		}
		// We don't mind an extra set creation/destruction overhead
		// as intersection is used very seldom
		VertexDataSet intersection = new VertexDataSet(chunkSize);
		foreach (VertexData v in other) {
			if (Contains(v)) {
				intersection.Add(v);
			}
		}
		Clear();
		// The freshly built set's chunks are adopted whole, replacing the cleared ones.
		this.count = intersection.count;
		this.data = intersection.data;
	}

	/** Operation is done in O(m.log(n)) time average case, O(m) worst case */
	public void UnionWith(IEnumerable<VertexData> other) {
		if (Object.ReferenceEquals(other, this)) {
			return;
		}
		foreach (VertexData v in other) {
			Add(v);
		}
	}

	public void SymmetricExceptWith(IEnumerable<VertexData> other) {
		if (Object.ReferenceEquals(other, this)) {
			Clear();
		} else {
			// Not worth any optimization - used seldom
			VertexDataSet tmp = new VertexDataSet(chunkSize, this);
			foreach (VertexData v in other) {
				if (Contains(v)) {
					tmp.Remove(v);
				} else {
					tmp.Add(v);
				}
			}
			Clear();
			this.count = tmp.count;
			this.data = tmp.data;
		}
	}

	public int RemoveWhere(Predicate<VertexData> match) {
		int removed = 0;
		List<int> emptyChunks = new List<int>();
		// Removal is deferred to after the loop, since a SortedList cannot change while being
		// enumerated.
		foreach (KeyValuePair<int, ArraySortedSet<VertexData>> kvp in data) {
			ArraySortedSet<VertexData> chunk = kvp.Value;
			// Walking backwards keeps the indices still to visit valid after each RemoveAt.
			for (int i = chunk.Count - 1; i >= 0; i--) {
				if (match(chunk[i])) {
					chunk.RemoveAt(i);
					removed++;
				}
			}
			if (chunk.Count == 0) {
				emptyChunks.Add(kvp.Key);
			}
		}
		count -= removed;
		for (int i = emptyChunks.Count - 1; i >= 0; i--) {
			data.Remove(emptyChunks[i]);
		}
		return removed;
	}

	public void TrimExcess() {
		foreach (ArraySortedSet<VertexData> chunk in data.Values) {
			chunk.TrimExcess();
		}
		data.TrimExcess();
	}
}
