/*
 * A first-in first-out queue on a singly linked list: Enqueue links new nodes at tail and Dequeue
 * takes from head. Nodes come from and return to a static, locked pool shared by all queues of the
 * same T, which keeps at most 256 spare nodes.
 */
using System;
using System.Collections.Generic;

public class LinkedQueue<T>
{
#region Constructors

    public LinkedQueue()
    {
    }

#endregion
#region Properties

    public int Count
	{
		get {
			return count;
		}
	}

#endregion
#region Recycling list for allocation efficiency

	private const int MAX_RECYCLE_COUNT = 256;
	
	private static List <Node> recycleList = new List<Node> (MAX_RECYCLE_COUNT);
	
	private static Node Alloc(T value, Node next)
	{
		lock (recycleList)
		{
			int size = recycleList.Count;
			if (size > 0)
			{
				--size;
				var n = recycleList[size];
			    
				recycleList.RemoveAt (size);
			    
				n.value = value;
				n.next = next;
			    
				return n;
			}
			else
			{
				return new Node(value, next);
			}
		}
	}

	/// <summary>
	/// Nodes beyond the pool limit are simply dropped. Value and next are cleared in either case,
	/// so the node keeps no references.
	/// </summary>
	private static void Free(Node n)
	{
		lock (recycleList)
		{
			if (recycleList.Count < MAX_RECYCLE_COUNT)
			{
				recycleList.Add (n);
			}
	        
			n.value = default(T); ;
			n.next = null;
		}
	}

#endregion
#region Public methods

    public void Enqueue(T value)
    {
		Node n = Alloc (value, null);
	    
        if (head != null)
        {
            tail.next = n;
        }
        else
        {
            head = n;
        }
	    
        tail = n;
        ++count;
    }

    public bool Dequeue(out T value)
    {
		if (head != null)
		{
		    Node n = head;
		    head = n.next;
		    value = n.value;
		    // The value is read before Free, because Free clears the node's fields.
		    Free (n);
		    --count;
		    
			// Clearing tail when the last node leaves keeps it consistent with the null head that
			// Enqueue checks.
			if (head == null)
			{
				tail = null;
			}
		    
			return true;
		}
		
		value = default (T);
		return false;
	}

#endregion
#region Node

	private class Node
	{
	    public T value;
	    
		public Node next;
		
		public Node(T value, Node next)
		{
	        this.value = value;
	        this.next = next;
	    }
	}

#endregion
#region Private member variables

	private Node head;
	
	private Node tail;
	
	private int count;

#endregion
}
