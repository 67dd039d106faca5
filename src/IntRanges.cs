/// <summary>
/// Stores a set of integers as a singly linked list of inclusive [min,max] cells in ascending
/// order, so a run such as 3,4,5 takes one cell. Cells come from, and go back to, a static free
/// list shared by all lists, through Alloc, Free and FreeList. IntRangesList and
/// IntRangesListStruct hold the head cell, and AddInList can hand back a different head, so callers
/// store the head it returns.
/// </summary>
public class IntRangeCell
{
	public static IntRangeCell recycleList = null;

	public int min;
	public int max;
	public IntRangeCell next;

	public IntRangeCell(int min, int max, IntRangeCell next)
	{
		this.min = min;
		this.max = max;
		this.next = next;
	}

	public static IntRangeCell Alloc(int min, int max, IntRangeCell next)
	{
		var c = recycleList;
		if (c == null)
		{
			return new IntRangeCell(min, max, next);
		}
		else
		{
			recycleList = c.next;
			c.min = min;
			c.max = max;
			c.next = next;
			return c;
		}
	}

	public static void Free(IntRangeCell cell)
	{
		cell.next = recycleList;
		recycleList = cell;
	}

	/// <summary>
	/// Walks to the tail so the whole chain joins the free list in one splice; first must not be
	/// null.
	/// </summary>
	public static void FreeList(IntRangeCell first)
	{
		var cell = first;
		while (cell.next != null)
			cell = cell.next;
		cell.next = recycleList;
		recycleList = first;
	}

	public bool Contains(int value)
	{
		return value >= min && value <= max;
	}

	/// <summary>
	/// Relies on ascending order: once value is below a cell's min, no later cell can hold it, so
	/// the scan stops early.
	/// </summary>
	public bool ContainsInList(int value)
	{
		for (var cell = this; cell != null; cell = cell.next)
		{
			if (value < cell.min)
				return false;
			if (value <= cell.max)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false when value is already covered; newFirst differs from this only when a new cell
	/// goes in front of the head.
	/// </summary>
	public bool AddInList(int value, out IntRangeCell newFirst)
	{
		IntRangeCell prev = null;
		for (var cell = this; cell != null; cell = cell.next)
		{
			if (value < cell.min)
			{
				newFirst = InsertAfter(prev, value);
				return true;
			}
			else if (value <= cell.max)
			{
				newFirst = this;
				return false;
			}
			else
			{
				prev = cell;
				continue;
			}
		}
		newFirst = InsertAfter(prev, value);
		return true;
	}

	/// <summary>
	/// Puts value in the gap after prev, or before the head when prev is null, and merges with
	/// neighbours. Example: with [1,3] [5,7] and prev [1,3], adding 4 makes [1,7] and frees the
	/// second cell.
	/// </summary>
	private IntRangeCell InsertAfter(IntRangeCell prev, int value)
	{
		if (prev != null)
		{
			var next = prev.next;
			if (next != null && next.min == value + 1)
			{
				if (prev.max == value - 1)
				{
					prev.max = next.max;
					prev.next = next.next;
					Free(next);
				}
				else
				{
					next.min = value;
				}
			}
			else if (prev.max == value - 1)
			{
				prev.max = value;
			}
			else
			{
				prev.next = Alloc(value, value, next);
			}
			return this;
		}
		else if (min == value + 1)
		{
			min = value;
			return this;
		}
		else
		{
			return Alloc(value, value, this);
		}
	}

	public string ToListString()
	{
		string s = string.Empty;
		for (var cell = this; cell != null; cell = cell.next)
		{
			s += "[" + cell.min + "," + cell.max + "] ";
		}
		return s;
	}

	/// <summary>
	/// Counts integers, not cells: [1,3] [5,5] gives 3 + 1 = 4.
	/// </summary>
	public int ListSize
	{
		get
		{
			int s = 0;
			for (var cell = this; cell != null; cell = cell.next)
			{
				s += cell.max - cell.min + 1;
			}
			return s;
		}
	}
}


public class IntRangesList
{
	public IntRangeCell first;

	public IntRangesList()
	{

	}

	public void Clear()
	{
		first = null;
	}

	public bool Contains(int value)
	{
		return first != null && first.ContainsInList(value);
	}

	public bool Add(int value)
	{
		// Don't wand to have a new list per IntRangesList
		if (first == null)
		{
			first = IntRangeCell.Alloc(value, value, null);
			return true;
		}
		else
		{
			return first.AddInList(value, out first);
		}
	}
}

public struct IntRangesListStruct
{
	public IntRangeCell first;

	public void Clear()
	{
		if (first != null)
			IntRangeCell.FreeList(first);
		first = null;
	}

	public bool Contains(int value)
	{
		return first != null && first.ContainsInList(value);
	}

	public bool Add(int value)
	{
		// Don't wand to have a new list per IntRangesList
		if (first == null)
		{
			first = IntRangeCell.Alloc(value, value, null);
			return true;
		}
		else
		{
			return first.AddInList(value, out first);
		}
	}
}
