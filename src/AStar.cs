using System;
using System.Collections.Generic;

/// <summary>
/// A* shortest-path search over any node type usable as a dictionary key.
/// </summary>
public static class AStar
{
	//--------------------------------------------------------------------------------------
	/// <summary>
	/// Search the shortest path from the start to the end .
	/// </summary>
	/// <param name="start">the path starting point</param>
	/// <param name="end">the path goal</param>
	/// <param name="getNeighbours">returns the neighbours of the specified node</param>
	/// <param name="getCost">returns the real cost from a node to another</param>
	/// <param name="getEstimatedCost">returns the estimate cost from a node to another. The nearer the estimated cost is to the real cost, the fastest the algorithm is.</param>
	/// <param name="path">the path, null if no path is found</param>
	/// <param name="pathCost">the path cost</param>
	/// <returns>true if a path has been found, false otherwise</returns>
	public static bool TryGetPath<T>(T start , T end , Func<T , System.Collections.Generic.IEnumerable<T>> getNeighbours , Func<T , T , float> getCost , Func<T , T , float> getEstimatedCost , out List<T> path , out float pathCost)
	{
		// Every node seen so far, so a cheaper route can update it in place.
		Dictionary<T , PathNode<T>> allNodes = new Dictionary<T , PathNode<T>>();
		// Open set sorted by estimated total cost; First gives the cheapest.
		ArraySortedSet<PathNode<T>> toSearch = new ArraySortedSet<PathNode<T>>( new PathNodeComparer<T>() );

		// Create the start node
		PathNode<T> startNode = new PathNode<T>( start , null , 0 , getEstimatedCost( start , end ) );
		allNodes.Add( start , startNode );
		toSearch.Add( startNode );
		EqualityComparer<T> equalityComparer = EqualityComparer<T>.Default;
		while ( toSearch.Count > 0 )
		{
			//Get next node
			PathNode<T> current = toSearch.First();

			// Reached destination ?
			if ( equalityComparer.Equals( current.node , end ) )
			{
				// Path found
				path = ToPath( current );
				pathCost = current.costFromStart;
				return true;
			}
			toSearch.Remove( current );
			// For each neighbour
			foreach ( T neighbour in getNeighbours( current.node ) )
			{
				// Compute the cost to the neighbour
				float costFromStart = current.costFromStart + getCost( current.node , neighbour );

				// If an existing node with a smaller cost is found , cancel the path
				PathNode<T> alreadyExistingNode;
				if ( allNodes.TryGetValue( neighbour , out alreadyExistingNode ) )
				{
					// Skips routes that are no better than the known one.
					if ( alreadyExistingNode.costFromStart <= costFromStart )
					{
						continue;
					}
					// Removed before the cost change and re-added, since the sorted order depends
					// on the cost.
					toSearch.Remove( alreadyExistingNode );
					alreadyExistingNode.previous = current;
					alreadyExistingNode.costFromStart = costFromStart;
				}
				else
				{
					alreadyExistingNode = new PathNode<T>( neighbour , current , costFromStart , getEstimatedCost( neighbour , end ) );
					allNodes.Add( neighbour , alreadyExistingNode );
				}
				toSearch.Add( alreadyExistingNode );
			}
		}

		// Path not found
		// =>Return null and max as the path value
		path = null;
		// Infinity marks no path.
		pathCost = float.PositiveInfinity;
		return false;
	}

	/// <summary>
	/// Walks previous links from the end, then reverses to start-to-end order.
	/// </summary>
	static List<T> ToPath<T>(PathNode<T> endNode)
	{
		List<T> path = new List<T>();
		for ( PathNode<T> current = endNode; current != null; current = current.previous )
		{
			path.Add( current.node );
		}
		path.Reverse();
		return path;
	}

	public class PathNode<T>
	{
		public T node;
		public PathNode<T> previous;
		public float        costFromStart;
		public float        estimatedCostToEnd;
		internal readonly int order = created++;
		static int created;

		public PathNode(T node , PathNode<T> previous , float costFromStart , float estimatedCostToEnd)
		{
			this.node = node;
			this.previous = previous;
			this.costFromStart = costFromStart;
			this.estimatedCostToEnd = estimatedCostToEnd;
		}

		public float EstimatedTotalCost { get { return costFromStart + estimatedCostToEnd; } }
	}

	class PathNodeComparer<T> : IComparer<PathNode<T>>
	{
		public int Compare(PathNode<T> x , PathNode<T> y)
		{
			float xEstimatedTotalCost = x.EstimatedTotalCost;
			float yEstimatedTotalCost = y.EstimatedTotalCost;
			// Equal costs are broken by creation order, unique per node, so distinct nodes are not
			// treated as duplicates in the sorted set.
			if ( xEstimatedTotalCost == yEstimatedTotalCost )
			{
				return ( x.order.CompareTo( y.order ) );
			}
			return ( ( xEstimatedTotalCost < yEstimatedTotalCost ) ? -1 : 1 );
		}
	}
}
