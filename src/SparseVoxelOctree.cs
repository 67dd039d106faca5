/*
 * Stores a solid-or-empty voxel volume as a grid of chunks, each the root of an octree, where
 * depth 0 addresses whole chunks and depth d has chunkCount << d cells per axis. Set, Get and
 * GetNodeAt split grid coordinates into a chunk index and chunk-relative coordinates, then walk
 * Node trees one coordinate bit per level. A Node keeps a mask of non-empty children plus an
 * optional children array, recycled through a static pool. Edits stamp per-chunk frame numbers
 * that NotifyChanges reports once per frame through onChanged, and Unity serialization stores each
 * chunk's Node encoding as bytes.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using Pulp;

[Serializable]
[CreateAssetMenu]
public class SparseVoxelOctree : BetterScriptableObject, ISerializable, ISerializationCallbackReceiver
{
	/// <summary>
	/// Caps the pool; arrays freed while it already holds this many are left for the garbage
	/// collector.
	/// </summary>
	private const int MAX_CHILDREN_RECYCLE_QUEUE_SIZE = 1000;
    /// <summary>
    /// Static, so all octree instances share one pool of 8-element child arrays.
    /// </summary>
    private static Queue<Node[]> nodeChildrenRecycleQueue = new Queue<Node[]>();
	
	[Serializable]
	public class ChangeEvent: UnityEngine.Events.UnityEvent<SparseVoxelOctree, List<vec3i>> {}
	
	/// <summary>
	/// Handle to a node: either an element of a Node array, or, with array null, a uniform node
	/// that exists only as a bit in its parent's fillMask and is described by full alone. The full
	/// flag is consulted only when array is null.
	/// </summary>
	public struct NodeRef
	{
		public delegate void Action(ref Node node);
		public delegate T Func<T>(ref Node node);
		
		private Node[] array;
		private int index;
		private bool full;
		
		public NodeRef(Node[] array, int index, bool full)
		{
			this.array = array;
			this.index = index;
			this.full = full;
		}
		
		public static NodeRef Null
		{
			get
			{
				return new NodeRef();
			}
		}
		
		public bool IsNull
		{
			get
			{
				// An empty uniform ref and Null look the same, so IsNull is also true for a ref to
				// an empty cell.
				return array == null && full == false;
			}
		}
		
		public bool Exists
		{
			get
			{
				return full || array != null;
			}
		}
		
		public bool IsFull
		{
			get
			{
				return array != null ? array[index].IsFull : full;
			}
		}
		
		public bool IsEmpty
		{
			get
			{
				return array != null ? array[index].IsEmpty : !full;
			}
		}
		
		public bool IsNotEmpty
		{
			get
			{
				return array != null ? array[index].IsNotEmpty : full;
			}
		}
		
		public bool IsMixed
		{
			get
			{
				return array != null && array[index].IsMixed;
			}
		}
		
		public float FillRate
		{
			get
			{
				return array != null ? array[index].FillRate : full ? 1f : 0f;
			}
		}
		
		/// <summary>
		/// Node is a struct, so edits must reach the array element by ref as here; a uniform ref
		/// has no array, so Do and Get need an array-backed ref.
		/// </summary>
		public void Do(Action action)
		{
			action(ref array[index]);
		}
		
		public T Get<T>(Func<T> func)
		{
			return func(ref array[index]);
		}
		
		public NodeRef GetChild(bool x, bool y, bool z)
		{
			// Child order matches GetChildIndex: x is bit 2, y bit 1, z bit 0, so (true, false,
			// true) is child 5.
			return GetChild((x?4:0) + (y?2:0) + (z?1:0));
		}
		
		/// <summary>
		/// Inside a uniform ref every child inherits its full flag; inside an array node without
		/// children the child's state comes from its fillMask bit.
		/// </summary>
		public NodeRef GetChild(int i)
		{
			if (array != null)
			{
				if (array[index].children != null)
				{
					return new NodeRef(array[index].children, i, array[index].children[i].IsFull);
				}
				else
				{
					return new NodeRef(null, i, (array[index].fillMask & (1 << i)) != 0);
				}
			}
			else
			{
				return new NodeRef(null, i, full);
			}
		}
	}
	
	/// <summary>
	/// Bit i of fillMask is set when child i holds any solid voxel; with children null the eight
	/// children are uniform and the mask alone describes them. SetFull and SetEmpty keep bit i set
	/// exactly when children[i] is not empty, which lets FreeChildrenIfNotRequired drop the array
	/// without losing data.
	/// </summary>
	public struct Node : ISerializable
	{
		public byte fillMask;
		public Node[] children;
		
		void AllocateChildren()
		{
			if (this.children == null)
			{
				this.children = AllocateChildrenNodes(this.fillMask);
			}
		}
		
		void FreeChildren()
		{
			if (this.children != null)
			{
				FreeChildrenNodes(children);
				this.children = null;
			}
		}
		
		public bool IsEmpty
		{
			get
			{
				return this.fillMask == 0;
			}
		}
		
		public bool IsNotEmpty
		{
			get
			{
				return this.fillMask != 0;
			}
		}

		public bool IsFull
		{
			get
			{
				// A mask of 255 with children present is not full, since a child may still be
				// partly empty.
				return this.fillMask == 255 && this.children == null;
			}
		}
		
		public bool IsMixed
		{
			get
			{
				return this.fillMask != 0 && (this.fillMask != 255 || this.children != null);
			}
		}
        
        public bool ChildExists(int index)
        {
            return (this.fillMask & (1 << index)) != 0;
        }
		
		/// <summary>
		/// With children, sums the children's rates over all eight slots, so a cleared slot adds 0:
		/// two full children and one at 0.5 give (1 + 1 + 0.5) * 0.125 = 0.3125. Without children
		/// each set bit is a full eighth, so four set bits give 0.5.
		/// </summary>
		public float FillRate
		{
			get
			{
				if (this.children != null)
				{
                    float sum = 0f;
					for (int i=8-1; i>=0; --i)
                    {
                        if (ChildExists(i))
                        {
                            sum += children[i].FillRate;
                        }
                    }
                    return sum * 0.125f;
				}
				else
				{
					int count = 0;
					for (int i=8-1; i>=0; --i)
					{
						if (ChildExists(i)) ++count;
					}
					return count * 0.125f;
				}
			}
		}
		
		public bool SetFull()
		{
			// Returning false lets callers tell that nothing changed.
			if (this.IsFull) return false;
			
			this.fillMask = 255;
            FreeChildren();
			
			return true;
		}
		
		public bool SetEmpty()
		{
			if (this.IsEmpty) return false;
			
			this.fillMask = 0;
			FreeChildren();
			
			return true;
		}
		
		/// <summary>
		/// Takes bit relDepth of each coordinate: relDepth 1 with x=2, y=1, z=3 gives 4 + 0 + 1 =
		/// 5.
		/// </summary>
		int GetChildIndex(int relDepth, int x, int y, int z)
		{
			return (((x >> relDepth) & 1) << 2) | (((y >> relDepth) & 1) << 1) | ((z >> relDepth) & 1);
		}
		
		/// <summary>
		/// Descends one level per relDepth until relDepth 0 or a node without children. Below a
		/// childless node the result is a uniform ref from the fillMask bit, which may stand for a
		/// larger cell than asked for but has the same state; otherwise it is an array ref into
		/// children. Returns false only for a negative relDepth.
		/// </summary>
		public bool TryGetNodeAt(int relDepth, int x, int y, int z, out NodeRef result)
		{
			if (relDepth < 0)
			{
				result = NodeRef.Null;
				return false;
			}
			
			int index = GetChildIndex(relDepth, x, y, z);
			if (this.children == null)
			{
				result = new NodeRef(null, index, (this.fillMask & (1 << index)) != 0);
			}
			else if (relDepth <= 0 || this.children[index].TryGetNodeAt(relDepth-1, x, y, z, out result) == false)
			{
				result = new NodeRef(this.children, index, (this.fillMask & (1 << index)) != 0);
			}
			
			return true;
		}
		
		public NodeRef GetNodeAt(int relDepth, int x, int y, int z)
		{
			NodeRef result;
			// The return value is ignored because a negative relDepth already leaves result as
			// Null.
			TryGetNodeAt(relDepth, x, y, z, out result);
			
			return result;
		}
		
		public bool IsSolid(int relDepth, int x, int y, int z)
		{
			// A negative relDepth means the query is about this node itself.
			if (relDepth < 0)
			{
				return this.IsNotEmpty;
			}
			else
			{
				return GetNodeAt(relDepth, x, y, z).IsNotEmpty;
			}
		}
		
		public float GetFillRateAt(int relDepth, int x, int y, int z)
		{
			if (relDepth < 0)
			{
				return this.FillRate;
			}
			else
			{
				return GetNodeAt(relDepth, x, y, z).FillRate;
			}
		}
		
		/// <summary>
		/// Sets the cell relDepth levels below solid and reports any change. The bit is set before
		/// recursing; afterwards, a child that became full may let this node free its array if
		/// every child is now uniform, and a node whose mask is then 255 reads as IsFull to its own
		/// parent, which can collapse in turn.
		/// </summary>
		public bool SetFull(int relDepth, int x, int y, int z)
		{
			if (this.IsFull) return false;
			
			int index = GetChildIndex(relDepth, x, y, z);
			byte mask = (byte)(1 << index);
			bool changed = (this.fillMask & mask) == 0;
			
			if (relDepth <= 0)
			{
				if (this.children != null)
				{
					// The target is a direct child; if it has its own subtree that subtree is
					// replaced by a full node.
					changed |= this.children[index].SetFull();
				}
				
				this.fillMask = (byte)(this.fillMask | mask);
			}
			else
			{
				if (this.children == null)
				{
					// A uniform node is subdivided first; AllocateChildren creates children
					// matching the current mask.
					AllocateChildren();
				}
				
				this.fillMask = (byte)(this.fillMask | mask);
				changed |= this.children[index].SetFull(relDepth-1, x, y, z);
			}
			
			if (changed)
			{
				if (this.children != null && this.children[index].IsFull)
				{
					FreeChildrenIfNotRequired();
				}
			}
			
			return changed;
		}
		
		/// <summary>
		/// Clearing a voxel inside a full node subdivides it: at relDepth 1 a full node gets eight
		/// full children, then one bit of the target child is cleared; that child stays non-empty,
		/// so this node keeps its bit and its array.
		/// </summary>
		public bool SetEmpty(int relDepth, int x, int y, int z)
		{
			if (this.IsEmpty) return false;
			
			int index = GetChildIndex(relDepth, x, y, z);
			byte mask = (byte)(1 << index);
			
			// A clear bit means the whole child is already empty, so there is nothing to remove.
			if ((this.fillMask & mask) == 0) return false;
			
			bool changed = true;
			
			if (relDepth <= 0)
			{
				if (this.children != null)
				{
					this.children[index].SetEmpty();
				}
	
				this.fillMask = (byte)(this.fillMask & (byte)~mask);
			}
			else
			{
				if (this.children == null)
				{
					AllocateChildren();
				}
				
				changed = this.children[index].SetEmpty(relDepth-1, x, y, z);
				
				// The bit is cleared only when the entire child subtree became empty, keeping bit
				// and child in step.
				if (changed && this.children[index].IsEmpty)
				{
					this.fillMask = (byte)(this.fillMask & (byte)~mask);
				}
			}

			if (changed)
			{
				if (this.children != null && this.children[index].IsEmpty)
				{
					FreeChildrenIfNotRequired();
				}
			}
			
			return changed;
		}
		
		/// <summary>
		/// Keeps the array while any child is mixed; when every child is full or empty the mask
		/// already describes them and the array goes back to the pool. A zero mask frees
		/// unconditionally.
		/// </summary>
		private void FreeChildrenIfNotRequired()
		{
			if (fillMask > 0)
			{
				for (int i = 8-1; i >= 0; i--)
				{
					if (!children[i].IsFull && !children[i].IsEmpty)
					{
						return;
					}
				}
			}
			
			FreeChildren();
		}
		
		/// <summary>
		/// Collapses every subtree at relDepth into full or empty by fill rate; above relDepth,
		/// nodes already without children are kept.
		/// </summary>
		public void Truncate(int relDepth, float fillRateLimit)
		{
			if (this.children == null && relDepth > 0) return;
			
			// At the target level the node becomes uniform; a rate equal to the limit rounds up,
			// so four of eight set bits at limit 0.5 become full.
			if (relDepth == 0)
			{
				if (this.FillRate >= fillRateLimit)
				{
					this.SetFull();
				}
				else
				{
					this.SetEmpty();
				}
			}
			else
			{
				relDepth -= 1;
				for (int i=8-1; i>=0; --i)
				{
					children[i].Truncate(relDepth, fillRateLimit);
					// A child that collapsed to empty no longer holds anything.
					if (children[i].IsEmpty)
					{
						this.fillMask = (byte)(this.fillMask & (byte)~(1 << i));
					}
				}
			}
		}
		
		/// <summary>
		/// Encoding is the fillMask byte and, if it is non-zero, a second byte flagging the set
		/// children that are not full, followed by those children recursively from index 7 down to
		/// 0. Full and empty children cost no bytes, and a childless node writes a zero second
		/// byte. A node with mixed child 3 and full child 6 writes 72, then 8, then child 3.
		/// </summary>
		public void WriteTo(BinaryWriter output)
		{
			output.Write(fillMask);
			
			if (fillMask == 0)
			{
				return;
			}
			
			if (this.children != null)
			{
				byte childrenMask = 0;
				
				for (int i = 8-1; i >= 0; i--)
				{
					byte mask = (byte)(1 << i);
					if ((fillMask & mask) != 0 && children[i].IsFull == false)
					{
						childrenMask = (byte)(childrenMask | mask);
					}
				}
				
				output.Write(childrenMask);
				
				for (int i = 8-1; i >= 0; i--)
				{
					byte mask = (byte)(1 << i);
					if ((childrenMask & mask) != 0)
					{
						children[i].WriteTo(output);
					}
				}
			}
			else
			{
				output.Write((byte)0);
			}
		}
		
		/// <summary>
		/// Must read children in the same descending order WriteTo uses; a child not flagged in the
		/// second byte is rebuilt from the mask as full or empty, and a zero second byte leaves the
		/// node without children.
		/// </summary>
		public void ReadFrom(BinaryReader input)
		{
			fillMask = input.ReadByte();
			
			byte childrenMask = fillMask != 0 ? input.ReadByte() : (byte)0;
			
			if (childrenMask != 0)
			{
				AllocateChildren();

				for (int i = 8-1; i >= 0; i--)
				{
					byte mask = (byte)(1 << i);
					if ((childrenMask & mask) != 0)
					{
						children[i].ReadFrom(input);
					}
					else if ((fillMask & mask) != 0)
					{
						children[i].SetFull();
					}
					else
					{
						children[i].SetEmpty();
					}
				}
			}
			else
			{
				FreeChildren();
			}
		}
	}
	
	/// <summary>
	/// Invoked by NotifyChanges with the coordinates of chunks changed since the previous
	/// notification, or with a null list when the whole volume changed.
	/// </summary>
	[HideInInspector] public ChangeEvent onChanged = new ChangeEvent();
	
	[SerializeField] private Vector3 origin;
	[SerializeField] private int maxDepth = 4;
	[SerializeField] private vec3i chunkCount = new vec3i(0,0,0);
	[SerializeField] private float voxelsPerUnit = 1f;
	/// <summary>
	/// Chunk roots in the order of GetChunkIndex; Unity does not store them directly, they travel
	/// through serializedChunks.
	/// </summary>
	private Node[] chunks;
	
	/// <summary>
	/// Frame in which each chunk last changed, indexed like chunks; ChangedSince compares these
	/// with a given frame.
	/// </summary>
	private int[] chunksLastChangeFrame;
	/// <summary>
	/// Set by changes to origin, scale or layout; makes ChangedSince report a global change.
	/// </summary>
	private int lastGlobalChangeFrame = -1;
	private int lastChangesNotificationFrame = -1;
	
	/// <summary>
	/// Layout the stored bytes were written with, so deserialization can map them even when
	/// chunkCount differs.
	/// </summary>
	[SerializeField, HideInInspector] private vec3i serializedChunkCount;
	[SerializeField, HideInInspector] private SerializedChunk[] serializedChunks;
	private int lastSerializationFrame = -1;
	
	[Serializable]
	public struct SerializedChunk
	{
		public int lastSerializationFrame;
		public byte[] bytes;
	}
	
	public static SparseVoxelOctree CreateInstance(vec3i chunkCount, int maxDepth, float voxelsPerUnit, Vector3 origin)
	{
		var svo = CreateInstance<SparseVoxelOctree>();
		svo.Create(chunkCount, maxDepth, voxelsPerUnit, origin);
		return svo;
	}

    /// <summary>
    /// Reuses a pooled array when one is available and resets each slot to a uniform node from the
    /// matching fillMask bit, so the new array describes exactly what the mask did.
    /// </summary>
    private static Node[] AllocateChildrenNodes(byte fillMask)
    {
		var children = nodeChildrenRecycleQueue.Count > 0 ? nodeChildrenRecycleQueue.Dequeue() : new Node[8];
		
		for (int i = 8-1; i >= 0; --i)
		{
			if ((fillMask & (1 << i)) != 0)
			{
				children[i].SetFull();
			}
			else
			{
				children[i].SetEmpty();
			}
		}
		
		return children;
    }
	
	/// <summary>
	/// Returns nested arrays first, so a whole subtree goes back to the pool; the top array is
	/// pooled only while the pool is below its cap.
	/// </summary>
	private static void FreeChildrenNodes(Node[] children)
	{
		for (int i = 8-1; i >= 0; --i)
		{
			if (children[i].children != null)
			{
				FreeChildrenNodes(children[i].children);
				children[i].children = null;
			}
		}
		
		if (nodeChildrenRecycleQueue.Count < MAX_CHILDREN_RECYCLE_QUEUE_SIZE)
		{
			nodeChildrenRecycleQueue.Enqueue(children);
		}
	}
	
	void Awake()
	{
		lastChangesNotificationFrame = 0;
	}
	
	/// <summary>
	/// Runs at most once per frame and advances lastChangesNotificationFrame before querying, so
	/// changes stamped later in the same frame get a larger frame number (see Set and
	/// GetCurrentFrame) and are reported next time.
	/// </summary>
	public void NotifyChanges()
	{
		int currentFrame = Time.frameCount;
		
		if (lastChangesNotificationFrame != currentFrame)
		{
			int lastFrame = this.lastChangesNotificationFrame;
			this.lastChangesNotificationFrame = currentFrame;
			
			bool globalChange;
			List<vec3i> changedChunks;
			
			if (ChangedSince(lastFrame, out globalChange, out changedChunks))
			{
				onChanged.Invoke(this, changedChunks);
			}
		}
	}
	
	/// <summary>
	/// A global change takes precedence and yields a null list. Otherwise the flat index counts
	/// down from the last chunk while z, y and x count down, so it always equals GetChunkIndex(x,
	/// y, z).
	/// </summary>
	public bool ChangedSince(int frame, out bool globalChange, out List<vec3i> changedChunks)
	{
		if (lastGlobalChangeFrame > frame)
		{
			globalChange = true;
			changedChunks = null;
			return true;
		}
		
		if (chunksLastChangeFrame != null && chunksLastChangeFrame.Length > 0)
		{
			globalChange = false;
			
			var index = chunksLastChangeFrame.Length-1;
			// Initial capacity is about half the chunk count; the list grows if more chunks
			// changed.
			changedChunks = new List<vec3i>(index >> 1);
			
			for (var x = chunkCount.x; x-- > 0; )
			for (var y = chunkCount.y; y-- > 0; )
			for (var z = chunkCount.z; z-- > 0; --index)
			{
				if (chunksLastChangeFrame[index] > frame)
				{
					changedChunks.Add(new vec3i(x, y, z));
				}
			}
			
			return changedChunks.Count > 0;
		}
		else
		{
			globalChange = false;
			changedChunks = null;
			return false;
		}
	}
	
	public float VoxelsPerUnit
	{
		get
		{
			return this.voxelsPerUnit;
		}
		set
		{
			if (value != this.voxelsPerUnit)
			{
				// Non-positive scales are ignored.
				if (value > 0)
				{
					this.voxelsPerUnit = value;
					lastGlobalChangeFrame = GetCurrentFrame();
				}
			}
		}
	}
	
	public float VoxelLength
	{
		get
		{
			return 1f/this.voxelsPerUnit;
		}
		set
		{
			VoxelsPerUnit = 1f/value;
		}
	}
	
	public Vector3 Origin
	{
		get
		{
			return this.origin;
		}
		set
		{
			if (value != this.origin)
			{
				this.origin = value;
				lastGlobalChangeFrame = GetCurrentFrame();
			}
		}
	}
	
	public float ChunkLength
	{
		get
		{
			// maxDepth 4 and 2 voxels per unit give 16 / 2 = 8 world units per chunk edge.
			return (1 << maxDepth) / voxelsPerUnit;
		}
	}
	
	public Vector3 Size
	{
		get
		{
			vec3i resolution = Resolution;
			
			// Voxel resolution divided by voxelsPerUnit; origin is the minimum corner of this box.
			return 1f/voxelsPerUnit * new Vector3(resolution.x, resolution.y, resolution.z);
		}
	}
	
	public Vector3 Center
	{
		get
		{
			return this.origin + 0.5f * Size;
		}
	}
	
	public Bounds Bounds
	{
		get
		{
            var size = Size;
			return new Bounds(this.origin + 0.5f * size, size);
		}
	}
	
	public vec3i ChunkCount
	{
		get
		{
			return chunkCount;
		}
	}
	
	public bool IsEmpty
	{
		get
		{
			// With zero chunks IsEmpty and IsFull both return true.
			if (chunks == null)
			{
				return true;
			}
			
			for (int i = chunks.Length-1; i >= 0; --i)
			{
				if (chunks[i].IsNotEmpty)
				{
					return false;
				}
			}

			return true;
		}
	}
	
	public bool IsFull
	{
		get
		{
			if (chunks == null)
			{
				return false;
			}
			
			for (int i = chunks.Length-1; i >= 0; --i)
			{
				if (!chunks[i].IsFull)
				{
					return false;
				}
			}
			
			return true;
		}
	}
	
	public int MaxDepth
	{
		get
		{
			return maxDepth;
		}
	}
	
	/// <summary>
	/// Bumps the frame by one when it equals the last notification or serialization frame, so a
	/// change made later in that frame still compares as newer.
	/// </summary>
	private int GetCurrentFrame()
	{
		var frame = Time.frameCount;
		
		if (frame == lastChangesNotificationFrame ||
			frame == lastSerializationFrame)
		{
			frame += 1;
		}
		
		return frame;
	}
	
	/// <summary>
	/// z varies fastest: chunkCount (2,3,4) puts chunk (1,2,3) at (1*3 + 2)*4 + 3 = 23.
	/// </summary>
	private int GetChunkIndex(int chunkX, int chunkY, int chunkZ)
	{
		return (chunkX * chunkCount.y + chunkY) * chunkCount.z + chunkZ;
	}
	
	public NodeRef GetChunk(int x, int y, int z)
	{
		if (IsValidIndex(0, x, y, z))
		{
			var index = GetChunkIndex(x, y, z);
			return new NodeRef(chunks, index, chunks[index].IsFull);
		}
		
		return NodeRef.Null;
	}
	
	public vec3i GetResolution(int depth)
	{
		// chunkCount (2,1,1) at depth 3 gives (16,8,8).
		return new vec3i(chunkCount.x << depth, chunkCount.y << depth, chunkCount.z << depth);
	}
	
	public vec3i Resolution
	{
		get
		{
			return GetResolution(maxDepth);
		}
	}
	
    public void Create(vec3i chunkCount, int maxDepth, float voxelsPerUnit, Vector3 origin)
    {
		Create(chunkCount, maxDepth, voxelsPerUnit, origin, GetCurrentFrame());
	}
	
	/// <summary>
	/// Clamps invalid arguments, allocates fresh empty chunk roots and stamps the global frame and
	/// every chunk with currentFrame, so any query for changes since an earlier frame reports a
	/// global change.
	/// </summary>
	private void Create(vec3i chunkCount, int maxDepth, float voxelsPerUnit, Vector3 origin, int currentFrame)
	{
		if (maxDepth < 0) maxDepth = 0;
		if (chunkCount.x < 0) chunkCount.x = 0;
		if (chunkCount.y < 0) chunkCount.y = 0;
		if (chunkCount.z < 0) chunkCount.z = 0;
		if (voxelsPerUnit <= 0) voxelsPerUnit = 1;
		
		this.chunkCount = chunkCount;
		this.maxDepth = maxDepth;
		this.voxelsPerUnit = voxelsPerUnit;
		this.origin = origin;
		
		int chunkCountFlat = chunkCount.x * chunkCount.y * chunkCount.z;
		chunks = new Node[chunkCountFlat];
		chunksLastChangeFrame = new int[chunkCountFlat];

		lastGlobalChangeFrame = currentFrame;
		
		for (int i = chunkCountFlat-1; i >= 0; --i)
		{
			chunksLastChangeFrame[i] = currentFrame;
		}
	}
	
	/// <summary>
	/// Stamps only chunks that actually changed; unlike Set, neighbouring chunks are not stamped.
	/// </summary>
	public bool SetUniform(bool full)
	{
        var currentFrame = GetCurrentFrame();
		var changed = false;
		
		for (var i = chunks.Length-1; i >= 0; --i)
		{
			if (full ? chunks[i].SetFull() : chunks[i].SetEmpty())
			{
				chunksLastChangeFrame[i] = currentFrame;
				changed = true;
			}
		}
		
        return changed;
    }

    public bool SetFull()
	{
		return SetUniform(true);
	}
    
    public bool SetFull(int depth, int x, int y, int z)
    {
		return Set(depth, x, y, z, true);
    }
    
    public bool SetEmpty()
	{
		return SetUniform(false);
	}
    
    public bool SetEmpty(int depth, int x, int y, int z)
    {
		return Set(depth, x, y, z, false);
    }
    
    public bool Set(int x, int y, int z, bool solid)
    {
		return Set(maxDepth, x, y, z, solid);
	}
    
    /// <summary>
    /// Splits coordinates into chunk and chunk-relative parts: depth 2 with x=5 gives chunk 1 and
    /// offset 1. Depth 0 edits the whole chunk; deeper edits start at relDepth depth-1 because the
    /// root's children are the depth-1 cells.
    /// </summary>
    public bool Set(int depth, int x, int y, int z, bool solid)
    {
		if (!IsValidIndex(depth, x, y, z)) return false;
		
		int cx = x >> depth;
		int cy = y >> depth;
        int cz = z >> depth;
		int ci = GetChunkIndex(cx, cy, cz);

        bool changed = false;
		
		if (depth == 0)
		{
			changed = solid ? chunks[ci].SetFull() : chunks[ci].SetEmpty();
		}
		else
		{
			int rx = x - ((cx) << depth);
			int ry = y - ((cy) << depth);
			int rz = z - ((cz) << depth);
			
            changed = solid ? chunks[ci].SetFull(depth-1, rx, ry, rz) : chunks[ci].SetEmpty(depth-1, rx, ry, rz);
		}
		
		if (changed)
		{
			// Stamped after the last notification even if that ran earlier in this frame, so
			// NotifyChanges reports it next time.
			int frame = Mathf.Max(Time.frameCount, lastChangesNotificationFrame+1);
			chunksLastChangeFrame[ci] = frame;
			
			// A cell on a chunk face also stamps the chunk across that face: with depth 2, x=4
			// lies in chunk 1 and (4-1)>>2 is 0, so the chunk one x stride of
			// chunkCount.y*chunkCount.z back is stamped. At depth 0 every in-range neighbour is
			// stamped.
			int nx;
			
			nx = ((x-1) >> depth);
			if (nx != cx && nx >= 0)
			{
				chunksLastChangeFrame[ci - chunkCount.y*chunkCount.z] = frame;
			}
			
			nx = ((x+1) >> depth);
			if (nx != cx && nx < chunkCount.x)
			{
				chunksLastChangeFrame[ci + chunkCount.y*chunkCount.z] = frame;
			}
		
			nx = ((y-1) >> depth);
			if (nx != cy && nx >= 0)
			{
				chunksLastChangeFrame[ci - chunkCount.z] = frame;
			}
			
			nx = ((y+1) >> depth);
			if (nx != cy && nx < chunkCount.y)
			{
				chunksLastChangeFrame[ci + chunkCount.z] = frame;
			}

			nx = ((z-1) >> depth);
			if (nx != cz && nx >= 0)
			{
				chunksLastChangeFrame[ci - 1] = frame;
			}
			
			nx = ((z+1) >> depth);
			if (nx != cz && nx < chunkCount.z)
			{
				chunksLastChangeFrame[ci + 1] = frame;
			}
		}
		
		return changed;
    }
	
	public bool Get(int depth, int x, int y, int z)
	{	
		// Coordinates outside the grid, or a depth beyond maxDepth, read as empty.
		if (!IsValidIndex(depth, x, y, z)) return false;
		
		int cx = x >> depth;
		int cy = y >> depth;
		int cz = z >> depth;
		int ci = GetChunkIndex(cx, cy, cz);
		
		if (depth == 0)
		{
			return chunks[ci].IsNotEmpty;
		}
		
		x -= cx << depth;
		y -= cy << depth;
		z -= cz << depth;
		
		return chunks[ci].IsSolid(depth-1, x, y, z);
	}
	
	public bool Get(int x, int y, int z)
	{
		return Get(maxDepth, x, y, z);
	}
	
	public float GetFillRateAt(int depth, int x, int y, int z)
	{	
		// Out-of-range queries report a fill rate of 0.
		if (!IsValidIndex(depth, x, y, z)) return 0;
		
		int cx = x >> depth;
		int cy = y >> depth;
		int cz = z >> depth;
		int ci = GetChunkIndex(cx, cy, cz);
		
		if (depth == 0)
		{
			return chunks[ci].FillRate;
		}
		
		x -= cx << depth;
		y -= cy << depth;
		z -= cz << depth;
		
		return chunks[ci].GetFillRateAt(depth-1, x, y, z);
	}
    
	private bool IsValidIndex(int depth, int x, int y, int z)
	{
		// Each coordinate must also lie within the resolution at that depth; negative coordinates
		// fail.
		if (depth > maxDepth) return false;
		
		vec3i resolution = GetResolution(depth);
		return (x >= 0 && x < resolution.x && y >= 0 && y < resolution.y && z >= 0 && z < resolution.z);
	}
	
	public NodeRef GetNodeAt(int depth, int x, int y, int z)
	{	
		if (!IsValidIndex(depth, x, y, z)) return NodeRef.Null;
		
		int cx = x >> depth;
		int cy = y >> depth;
		int cz = z >> depth;
		int ci = GetChunkIndex(cx, cy, cz);
		
		if (depth == 0)
		{
			// Depth 0 gives an array ref to the chunk root; deeper refs may stand for a larger
			// uniform cell containing the requested one.
			return new NodeRef(chunks, ci, chunks[ci].IsFull);
		}
		
		x -= cx << depth;
		y -= cy << depth;
		z -= cz << depth;

		return chunks[ci].GetNodeAt(depth-1, x, y, z);
	}
	
	public void WriteTo(BinaryWriter output)
	{
		// A header of maxDepth, chunkCount, voxelsPerUnit and origin precedes the chunk trees,
		// written from the last index to the first; ReadFrom relies on that order.
		output.Write(this.maxDepth);
		this.chunkCount.WriteTo(output);
		output.Write(this.voxelsPerUnit);
		IOUtility.Write(output, this.origin);

		for (int i = chunks.Length-1; i >= 0; --i)
		{
			chunks[i].WriteTo(output);
		}
	}
	
	public void ReadFrom(BinaryReader input)
	{
		this.maxDepth = input.ReadInt32();
		this.chunkCount.ReadFrom(input);
		this.voxelsPerUnit = input.ReadSingle();
		this.origin = IOUtility.ReadVector3(input);
		
		// Resizes the chunk array from the header and stamps a global change before the chunk
		// trees are read.
		Create(chunkCount, maxDepth, voxelsPerUnit, origin);
		
		for (int i = chunks.Length-1; i >= 0; --i)
		{
			chunks[i].ReadFrom(input);
		}
	}
	
	/// <summary>
	/// Reads only chunks inside both the stored and the current layout, each with its own strides:
	/// stored (2,2,2) and current (3,1,2) take chunk (1,0,1) from stored index 5 into index 3.
	/// Truncate then collapses any subdivision deeper than maxDepth levels, rounding at half fill.
	/// </summary>
	public void OnAfterDeserialize()
	{
		Create(chunkCount, maxDepth, voxelsPerUnit, origin, 0);
		
		var chunkStrideX = chunkCount.y * chunkCount.z;
		var chunkStrideY = chunkCount.z;
		var serializedChunkStrideX = serializedChunkCount.y * serializedChunkCount.z;
		var serializedChunkStrideY = serializedChunkCount.z;
		
		for (int x = chunkCount.x-1; x >= 0; --x)
		{
			for (int y = chunkCount.y-1; y >= 0; --y)
			{
				for (int z = chunkCount.z-1; z >= 0; --z)
				{
					if (x >= serializedChunkCount.x ||
						y >= serializedChunkCount.y ||
						z >= serializedChunkCount.z)
					{
						continue;
					}
					
					var bytes = serializedChunks[x * serializedChunkStrideX + y * serializedChunkStrideY + z].bytes;
					
					if (bytes != null && bytes.Length > 0)
					{
						chunks[x * chunkStrideX + y * chunkStrideY + z].ReadFrom(new BinaryReader(new MemoryStream(bytes)));
						chunks[x * chunkStrideX + y * chunkStrideY + z].Truncate(maxDepth, 0.5f);
					}
				}
			}
		}
		
		// The stored bytes are dropped once read; OnBeforeSerialize rebuilds them.
		serializedChunks = null;
		serializedChunkCount = new vec3i();
	}
	
	/// <summary>
	/// Records the frame for GetCurrentFrame, then encodes every chunk to bytes in the same flat
	/// order as chunks.
	/// </summary>
	public void OnBeforeSerialize()
	{
		int currentFrame = Time.frameCount;
		int lastFrame = lastSerializationFrame;
		lastSerializationFrame = currentFrame;
		
		int chunkCountFlat = chunkCount.x * chunkCount.y * chunkCount.z;
		serializedChunkCount = chunkCount;
		serializedChunks = new SerializedChunk[chunkCountFlat];
		
		for (int i = chunkCountFlat-1; i >= 0; --i)
		{
			serializedChunks[i].bytes = ISerializableUtility.ToByteArray((ISerializable)chunks[i]);
			serializedChunks[i].lastSerializationFrame = currentFrame;
		}
	}
}
