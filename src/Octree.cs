using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents an octree per bounds collidable instances.
/// </summary>
public class Octree {

	public struct ItemPair {
		public IBoundsCollidable first;
		public IBoundsCollidable second;
		public ItemPair(IBoundsCollidable first, IBoundsCollidable second) {
			this.first = first;
			this.second = second;
		}
		public override int GetHashCode() {
			// The hash is symmetric, so (a, b) and (b, a) fall in the same bucket, as Equals
			// treats them as equal.
			return first.GetHashCode() + second.GetHashCode();
		}
		public override bool Equals(object obj) {
			if (!(obj is ItemPair)) {
				return false;
			}
			ItemPair o = (ItemPair)obj;
			if (o.first == this.first) {
				return o.second == this.second;
			} else {
				return o.first == this.second && o.second == this.first;
			}
		}
	}

	private struct Node {

		// Optim
		private static Queue<BetterList<IBoundsCollidable>> itemsListRecycleQueue = new Queue<BetterList<IBoundsCollidable>>();
		private static Queue<Node[]> childrenRecycleQueue = new Queue<Node[]>();
		private const int MAX_ITEMS_LISTS_RECYCLE_QUEUE_SIZE = 100;
		private const int MAX_CHILDREN_RECYCLE_QUEUE_SIZE = 100;

		private delegate bool NodeAction(ref Node node, Bounds bounds, int relativeMaxDepth);

		// Children declaration order must match with the iteration order of the action method
		private int itemCount;
		private Node[] children;
		private BetterList<IBoundsCollidable> items;

		/// <summary>
		/// Returns false if the item was already known
		/// </summary>
		public bool Add(IBoundsCollidable item, Bounds nodeBounds, int relativeMaxDepth, int subdivisionThreshold) {
			bool alreadyIn = false;
			if (children != null) {
				// An item goes into every child whose bounds it overlaps, so one item can live in
				// several leaves.
				if (AddInChildren(item, nodeBounds, relativeMaxDepth, subdivisionThreshold)) {
					itemCount++;
				} else {
					alreadyIn = true;
				}
			} else {
				// Initialize a new itemsLists instance if needed
				if (items == null) AllocateItemsList(subdivisionThreshold);
				// Prevents doubles (Should be uselees if the user enforce RemoveLocally before re-MoveIn)
				if (items.Contains(item)) {
					alreadyIn = true;
				} else {
					items.Add(item);
					itemCount++;
					// A leaf splits once it holds more than subdivisionThreshold items, unless it
					// is at maximum depth.
					if (itemCount > subdivisionThreshold) {
						if (relativeMaxDepth > 0) {
							Subdivide(nodeBounds, relativeMaxDepth, subdivisionThreshold);
						}
					}
				}
			}
			return !alreadyIn;
		}

		/// <summary>
		/// Returns false if the item wasnt found in this Node's branch (for debug purpose)
		/// </summary>
		public bool RemoveLocally(IBoundsCollidable item, Bounds nodeBounds, int relativeMaxDepth, int subdivisionThreshold) {
			bool removed = false;
			if (children != null) {
				if (RemoveLocallyInChildren(item, nodeBounds, relativeMaxDepth, subdivisionThreshold)) {
					// Decrease item count in this node
					itemCount--;
					removed = true;
					// Merge round up children if bellow thresold
					if (itemCount < subdivisionThreshold) {
						Merge(subdivisionThreshold);
					}
				}
			} else {
				// Delete in node
				if (items != null && items.Remove(item)) {
					// Decrease item count in this node
					itemCount--;
					removed = true;
				}
			}
			return removed;
		}

		/// <summary>
		/// Returns false if the item wasnt found in this Node's branch (for debug purpose)
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool RemoveAnywhere(IBoundsCollidable item, int relativeMaxDepth, int subdivisionThreshold) {
			bool removed = false;
			if (children != null) {
				int childRelativeMaxDepth = relativeMaxDepth - 1;
				for (int i = 7; i >= 0; i--) {
					removed |= children[i].RemoveAnywhere(item, childRelativeMaxDepth, subdivisionThreshold);
				}
				if (removed) {
					// Decrease item count in this node
					itemCount--;
					// Merge round up children if bellow thresold
					if (itemCount < subdivisionThreshold) {
						Merge(subdivisionThreshold);
					}
				}
			} else {
				// This searches the whole tree without bounds, so it also finds items whose bounds
				// changed since they were added.
				removed = items != null && items.Remove(item);	// Also check items list, should never be null but may be due to skipped initialization in case of root
			}
			return removed;
		}
		
		public void Clear() {
			if (items != null) FreeItemsList();
			if (children != null) FreeChildren();
			itemCount = 0;
		}

		public IEnumerator<ItemPair> EnumerateNeighbourPairs() {
			if (children != null) {
				for (int i = 7; i >= 0; i--) {
					IEnumerator<ItemPair> childEnum = children[i].EnumerateNeighbourPairs();
					while (childEnum.MoveNext()) {
						yield return childEnum.Current;
					}
				}
			} else if (items != null) {
				// items list may be empty but not null, in case of root
				itemCount = items.Count;
				for (int i = itemCount - 1; i >= 0; i--) {
					for (int j = i - 1; j >= 0; j--) {
						yield return new ItemPair(items[i], items[j]);
					}
				}
			}
		}
		
		public IEnumerator<ItemPair> EnumerateNeighbourPairsInNodesColliding(IBoundsCollidable collider, Bounds nodeBounds) {
			if (children != null) {
				// Child centers are a quarter of the node size from the node center, and each
				// child's extents are half the node's.
				Vector3 halfExtents = 0.5f * nodeBounds.extents;
				Vector3 minPos = nodeBounds.center - halfExtents;
				Vector3 maxPos = nodeBounds.center + halfExtents;
				Bounds childBounds = new Bounds(maxPos, nodeBounds.extents);
				for (int i = 7; i >= 0; i--) {
					Vector3 center = minPos;
					// Bit 0 picks the high z, bit 1 the high y and bit 2 the high x, matching the
					// child order in IterateChildren.
					if ((i & 1) != 0) {
						center.z = maxPos.z;
					}
					if ((i & 2) != 0) {
						center.y = maxPos.y;
					}
					if ((i & 4) != 0) {
						center.x = maxPos.x;
					}
					childBounds.center = center;
					if (collider.CollidesBounds(childBounds)) {
						IEnumerator<ItemPair> enumerator = children[i].EnumerateNeighbourPairsInNodesColliding(collider, childBounds);
						while (enumerator.MoveNext()) {
							yield return enumerator.Current;
						}
					}
				}
			} else if (items != null) {
				// items list may be empty but not null, in case of root
				itemCount = items.Count;
				for (int i = itemCount - 1; i >= 0; i--) {
					for (int j = i - 1; j >= 0; j--) {
						yield return new ItemPair(items[i], items[j]);
					}
				}
			}
		}

		private void IterateChildren(NodeAction action, Bounds parentBounds, int relativeMaxDepth) {
			Vector3 halfExtents = 0.5f * parentBounds.extents;
			Vector3 minPos = parentBounds.center - halfExtents;
			Vector3 maxPos = parentBounds.center + halfExtents;

			// Relative max depth decreases with depth
			int childRelativeMaxDepth = relativeMaxDepth - 1;

			// Iterate children in composite-recursive pattern
			Bounds childBounds = new Bounds(new Vector3(minPos.x, minPos.y, minPos.z), parentBounds.extents);
			// A true return from the action stops the iteration; every action here returns false,
			// so all eight children are visited.
			if (action(ref children[0], childBounds, childRelativeMaxDepth)) return;
			childBounds.center = new Vector3(minPos.x, minPos.y, maxPos.z);
			if (action(ref children[1], childBounds, childRelativeMaxDepth)) return;
			childBounds.center = new Vector3(minPos.x, maxPos.y, minPos.z);
			if (action(ref children[2], childBounds, childRelativeMaxDepth)) return;
			childBounds.center = new Vector3(minPos.x, maxPos.y, maxPos.z);
			if (action(ref children[3], childBounds, childRelativeMaxDepth)) return;
			childBounds.center = new Vector3(maxPos.x, minPos.y, minPos.z);
			if (action(ref children[4], childBounds, childRelativeMaxDepth)) return;
			childBounds.center = new Vector3(maxPos.x, minPos.y, maxPos.z);
			if (action(ref children[5], childBounds, childRelativeMaxDepth)) return;
			childBounds.center = new Vector3(maxPos.x, maxPos.y, minPos.z);
			if (action(ref children[6], childBounds, childRelativeMaxDepth)) return;
			childBounds.center = new Vector3(maxPos.x, maxPos.y, maxPos.z);
			if (action(ref children[7], childBounds, childRelativeMaxDepth)) return;
		}

		private bool AddInChildren(IBoundsCollidable item, Bounds nodeBounds, int relativeMaxDepth, int subdivisionThreshold) {
			bool alreadyIn = false;
			NodeAction moveIn = delegate(ref Node child, Bounds childBounds, int childRelMaxDepth) {
				// Moves the item to any overlaped child
				if (item.CollidesBounds(childBounds)) {
					if (!child.Add(item, childBounds, childRelMaxDepth, subdivisionThreshold)) {
						alreadyIn = true;
					}
				}
				return false;
			};
			IterateChildren(moveIn, nodeBounds, relativeMaxDepth);
			return !alreadyIn;
		}

		private bool RemoveLocallyInChildren(IBoundsCollidable item, Bounds nodeBounds, int relativeMaxDepth, int subdivisionThreshold) {
			bool removed = false;
			NodeAction moveOut = delegate(ref Node child, Bounds childBounds, int childRelMaxDepth) {
				// Only overlaped children contains the item
				if (item.CollidesBounds(childBounds)) {
					if (child.RemoveLocally(item, childBounds, childRelMaxDepth, subdivisionThreshold)) {
						removed = true;
					}
				}
				return false;
			};
			IterateChildren(moveOut, nodeBounds, relativeMaxDepth);
			return removed;
		}

		private void Subdivide(Bounds nodeBounds, int relativeMaxDepth, int subdivisionThreshold) {
			AllocateChildren();	// Allocate children
			BetterList<IBoundsCollidable> itemsList = items;	// Create a clone ref for the lambda
			if (itemsList != null) {
				// itemCount is reset to the number of distinct items, since children may now hold
				// copies of the same item.
				int itemsCount = itemCount = itemsList.Count;
				NodeAction moveToChildren = delegate (ref Node child, Bounds childBounds, int childRelMaxDepth) {
					for (int i = itemsCount - 1; i >= 0; i--) {
						if (itemsList[i].CollidesBounds(childBounds)) {
							// Children may subdivide again at once if they themselves get past the
							// threshold.
							child.Add(itemsList[i], childBounds, childRelMaxDepth, subdivisionThreshold);
						}
					}
					return false;
				};
				IterateChildren(moveToChildren, nodeBounds, relativeMaxDepth);
				FreeItemsList();
			} else {
				itemCount = 0;
			}
		}

		private void Merge(int subdivisionThreshold) {
			if (items == null) AllocateItemsList(subdivisionThreshold);
			if (children != null) {
				for (int i = 7; i >= 0; i--) {
					children[i].Merge(subdivisionThreshold);
					BetterList<IBoundsCollidable> childItemsList = children[i].items;
					if (childItemsList != null) {
						for (int j = childItemsList.size - 1; j >= 0; j--) {
							// An item that sat in several children is added only once to the merged
							// list.
							if (!items.Contains(childItemsList[j])) items.Add(childItemsList[j]);
						}
					}
				}
				// A leaf child, merged above, has no children to free.
				FreeChildren();
			}
			itemCount = items.Count;
		}

		private void AllocateItemsList(int subdivisionThreshold) {
			// Get items list from recycle queue or new
			items = itemsListRecycleQueue.Count > 0 ? itemsListRecycleQueue.Dequeue() : new BetterList<IBoundsCollidable>(subdivisionThreshold + 1);
		}

		private void FreeItemsList() {
			// Clear and recycle items list (if less than MAX queue size)
			items.Clear();
			// Once the pool is full, extra lists are dropped for the garbage collector.
			if (itemsListRecycleQueue.Count < MAX_ITEMS_LISTS_RECYCLE_QUEUE_SIZE) {
				itemsListRecycleQueue.Enqueue(items);
			}
			items = null;
		}

		private void AllocateChildren() {
			// Recycle if possible
			children = childrenRecycleQueue.Count > 0 ? childrenRecycleQueue.Dequeue() : new Node[8];
		}

		private void FreeChildren() {
			// Clear each child and self too
			for (int i = 7; i >= 0; i--) {
				// Recycled child arrays must come back empty, because AllocateChildren reuses them
				// without resetting them.
				children[i].Clear();
			}
			// Recycle array of children
			if (childrenRecycleQueue.Count < MAX_CHILDREN_RECYCLE_QUEUE_SIZE) {
				childrenRecycleQueue.Enqueue(children);
			}
			children = null;
		}

	}

	private Bounds bounds;
	private int maxDepth;
	private int subdivisionThreshold;
	private Node root;

	public Octree(Bounds bounds, int maxDepth, int subdivisionThreshold) {
		this.bounds = bounds;
		this.maxDepth = Mathf.Max(0, maxDepth);
		// A threshold below 2 is raised to 2.
		this.subdivisionThreshold = Mathf.Max(2, subdivisionThreshold);
		root = new Node();
	}

	/// <summary>
	/// Move a collidable item in the octree into collided node's branch
	/// </summary>
	public void Add(IBoundsCollidable item) {
		// Items outside the root bounds are silently not stored.
		if (item.CollidesBounds(bounds)) {
			root.Add(item, bounds, maxDepth, subdivisionThreshold);
		}
	}
	
	public bool RemoveAnywhere(IBoundsCollidable item) {
		return root.RemoveAnywhere(item, maxDepth, subdivisionThreshold);
	}

	public bool RemoveLocally(IBoundsCollidable item) {
		return root.RemoveLocally(item, bounds, maxDepth, subdivisionThreshold);
	}

	public void Clear() {
		root.Clear();
	}
    
	public IEnumerator<ItemPair> EnumerateNeighbourPairs(bool preventDoubles) {
		IEnumerator<ItemPair> enumerator = root.EnumerateNeighbourPairs();
		// When preventDoubles is set, pairs found in several leaves are returned once each, at the
		// cost of a HashSet for the whole enumeration.
		return preventDoubles ? PreventDoubles(enumerator) : enumerator;
	}

	public IEnumerator<ItemPair> EnumerateNeighbourPairsInNodesColliding(IBoundsCollidable collider, bool preventDoubles) {
		if (collider.CollidesBounds(bounds)) {
			IEnumerator<ItemPair> enumerator = root.EnumerateNeighbourPairsInNodesColliding(collider, bounds);
			return preventDoubles ? PreventDoubles(enumerator) : enumerator;
		} else {
			// A collider outside the root bounds yields no pairs.
			return CollectionUtils.GetEmptyEnumerator<ItemPair>();
		}
	}

	private IEnumerator<ItemPair> PreventDoubles(IEnumerator<ItemPair> pairs) {
		HashSet<ItemPair> foundPairs = new HashSet<ItemPair>();
		while (pairs.MoveNext()) {
			if (foundPairs.Add(pairs.Current)) {
				yield return pairs.Current;
			}
		}
	}

}
