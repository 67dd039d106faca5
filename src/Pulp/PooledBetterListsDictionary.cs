using System;
using System.Collections.Generic;

namespace Pulp
{
	/// <summary>
	/// Maps each key to a BetterList of values and recycles emptied lists through a bounded pool,
	/// so keys that come and go do not keep allocating new lists.
	/// </summary>
	public class PooledBetterListsDictionary<KEY, VALUE> : IDictionary<KEY, BetterList<VALUE>>
	{
		// Pool for queues
		LinkedQueue<BetterList<VALUE>> pool = new LinkedQueue<BetterList<VALUE>>();
		// Dictionnary of component lists, for faster access
		Dictionary<KEY, BetterList<VALUE>> map = new Dictionary<KEY, BetterList<VALUE>>();
		// Size of the list for a newly added event
		int startListSize = 4;
		// Max size of the pool : when an unused queue is freed, if the
		// pool size is < maxRecyclePoolSize, the queue will be put into
		// the pool. Otherwise, the queue will not be recycled.
		int maxRecyclePoolSize = 64;

		public PooledBetterListsDictionary()
		{
		}

		/// <summary>
		/// startListSize is the capacity of a freshly allocated list; maxRecyclePoolSize caps how
		/// many freed lists are kept, and 0 disables recycling.
		/// </summary>
		public PooledBetterListsDictionary(int startListSize, int maxRecyclePoolSize)
		{
			this.startListSize = startListSize;
			this.maxRecyclePoolSize = maxRecyclePoolSize;
		}

		// Put a component in the right list
		public void AddValue(KEY key, VALUE value)
		{
			BetterList<VALUE> items;
			// Look for queue in dictionary, create a new one if
			// none got found
			if (!map.TryGetValue(key, out items))
			{
				items = AllocateList();
				map.Add(key, items);
			}
			// Add the component to the queue
			items.Add(value);
		}

		// Retrieve a component from the list
		public bool RemoveValue(KEY key, VALUE value)
		{
			// A list that becomes empty is dropped from the map and pooled, so a key present in
			// the map always has at least one value through this path.
			bool removed = false;
			BetterList<VALUE> items;
			// Look for list in dictionary
			if (map.TryGetValue(key, out items))
			{
				// Remove component from list
				removed = items.Remove(value);
				// if the list is empty, remove it from the map
				if (items.Count == 0)
				{
					map.Remove(key);
					FreeList(items);
				}
			}
			// Return result (false if list or component couldn't be found)
			return removed;
		}

		// Retrieve all components from list
		public VALUE[] PopValues(KEY key)
		{
			// Returns null, not an empty array, when the key is absent; the list is copied out
			// before it is cleared and pooled.
			VALUE[] result = null;
			BetterList<VALUE> items;
			// Look for list in dictionary
			if (map.TryGetValue(key, out items))
			{
				result = items.ToArray();
				map.Remove(key);
				FreeList(items);
			}

			return result;
		}

		public int Count { get { return map.Count; } }
		public bool IsReadOnly { get { return false; } }
		public BetterList<VALUE> this[KEY key]
		{
			get
			{
				return map[key];
			}
			// Assigning through the indexer replaces the existing list without pooling it, so the
			// replaced list is simply dropped.
			set
			{
				map[key] = value;
			}
		}
		public ICollection<KEY> Keys { get { return map.Keys; } }
		public ICollection<BetterList<VALUE>> Values { get { return map.Values; } }
		public void Add(KeyValuePair<KEY, BetterList<VALUE>> entry)
		{
			map.Add(entry.Key, entry.Value);
		}
		/// <summary>
		/// Lists added from outside enter the pool once they are removed, so they can later be
		/// handed out for other keys.
		/// </summary>
		public void Add (KEY key, BetterList<VALUE> list)
		{
			map.Add(key, list);
		}
		public bool Remove(KEY key)
		{
			// The list is cleared and pooled here, so a caller holding a reference to it will see
			// it emptied and possibly reused.
			BetterList<VALUE> list;
			if (map.TryGetValue(key, out list))
			{
				FreeList(list);
				return map.Remove(key);
			}
			return false;
		}
		public bool Remove(KeyValuePair<KEY, BetterList<VALUE>> entry)
		{
			BetterList<VALUE> list;
			if (map.TryGetValue(entry.Key, out list) && list == entry.Value)
			{
				FreeList(list);
				return map.Remove(entry.Key);
			}
			return false;
		}
		public void Clear()
		{
			// Every list goes back to the pool up to maxRecyclePoolSize; any beyond that are
			// dropped.
			foreach (var list in map.Values)
			{
				FreeList(list);
			}
			map.Clear();
		}
		public bool ContainsKey(KEY key)
		{
			return map.ContainsKey(key);
		}
		public bool Contains(KeyValuePair<KEY, BetterList<VALUE>> entry)
		{
			BetterList<VALUE> value;
			return map.TryGetValue(entry.Key, out value) && value == entry.Value;
		}
		public bool TryGetValue(KEY key, out BetterList<VALUE> list)
		{
			return map.TryGetValue(key, out list);
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		public IEnumerator<KeyValuePair<KEY, BetterList<VALUE>>> GetEnumerator()
		{
			return (IEnumerator<KeyValuePair<KEY, BetterList<VALUE>>>)map.GetEnumerator();
		}
		public void CopyTo(KeyValuePair<KEY, BetterList<VALUE>>[] array, int index)
		{
			((ICollection<KeyValuePair<KEY, BetterList<VALUE>>>)map).CopyTo(array, index);
		}

		// Used to get a queue at creation
		// If the pool is empty, a new BetterList is allocated.
		BetterList<VALUE> AllocateList()
		{
			// Pooled lists were cleared in FreeList, so a dequeued list is empty but keeps the
			// capacity it grew to.
			BetterList<VALUE> queue;
			// If the pool is empty, then allocate a new list
			if (!pool.Dequeue(out queue))
			{
				queue = new BetterList<VALUE>(startListSize);
			}
			return queue;
		}

		// Used to put free queues in the pool
		// If the pool is full, the list is removed
		void FreeList(BetterList<VALUE> list)
		{
			// Clear the list (useful if a component is a managed type)
			list.Clear(default(VALUE));

			// Return the queue to the pool if it is not full
			if (pool.Count < maxRecyclePoolSize)
			{
				pool.Enqueue(list);
			}
		}
	}
}
