/*
 * Computes the cheapest path cost from any of a set of start nodes to every reachable node, using
 * repeated waves of relaxation rather than a priority queue. Each wave expands the nodes whose
 * cost dropped in the previous wave, and the loop ends when a wave lowers nothing. Costs are read
 * and written through callbacks. Dictionary-backed overloads treat unseen nodes as infinitely far
 * and can also list unreachable nodes.
 */
using System;
using System.Collections.Generic;

// ReversedAStar uses a variation of Dijkstra to achieve the most optimal value between start 
// points and the rest.

public class ReversedAStar
{
    private class CostComparer<NODE> : IComparer<NODE>
    {
        public Func<NODE, float> getCost;

        public CostComparer(Func<NODE, float> getCost)
        {
            this.getCost = getCost;
        }

        public int Compare(NODE x, NODE y)
        {
            float cx = getCost(x);
            float cy = getCost(y);
            if (cx == cy)
            {
                // Equal costs are ordered by hash code, so distinct nodes with the same cost are
                // not reported as equal.
                return x.GetHashCode().CompareTo(y.GetHashCode());
            }
            return cx < cy ? -1 : 1;
        }
    }




    private static float GetCost<NODE>(NODE node, Dictionary<NODE, float> weights)
    {
        if (!weights.TryGetValue(node, out float cost))
        {
            // The first lookup records infinity, so any finite tentative cost beats an unseen
            // node.
            weights.Add(node, cost = float.PositiveInfinity);
        }
        return cost;
    }


    public static Dictionary<NODE, float> CalculateCosts<NODE>(IEnumerable<NODE> allNodes, IEnumerable<NODE> startNodes, Func<NODE, System.Collections.Generic.IEnumerator<NODE>> getNeighbours, Func<NODE, NODE, float> getLinkCost)
    {
        Dictionary<NODE, float> costs = ReversedAStar.CalculateCosts<NODE>(startNodes, getNeighbours, getLinkCost);
        foreach (NODE node in allNodes)
        {
            if (!costs.ContainsKey(node))
            {
                // Nodes that no wave reached stay at infinity, so every node of allNodes appears
                // in the result.
                costs.Add(node, float.PositiveInfinity);
            }
        }
        return costs;
    }

    public static Dictionary<NODE, float> CalculateCosts<NODE>(IEnumerable<NODE> startNodes, Func<NODE, System.Collections.Generic.IEnumerator<NODE>> getNeighbours, Func<NODE, NODE, float> getLinkCost)
    {
        Dictionary<NODE, float> result = new Dictionary<NODE, float>();
        CalculateCosts<NODE>(startNodes, getNeighbours, getLinkCost, n => GetCost<NODE>(n, result), (n, cost) => result[n] = cost);
        return result;
    }

    public static void CalculateCosts<NODE>(IEnumerable<NODE> startNodes, Func<NODE, System.Collections.Generic.IEnumerator<NODE>> getNeighbours, Func<NODE, NODE, float> getLinkCost, Func<NODE, float> getNodeCost, Action<NODE, float> setNodeCost)
    {
        // Two sets alternate as the current and next frontier and are swapped and cleared each
        // wave, so no new set is allocated per wave; duplicate start nodes collapse into one.
        HashSet<NODE> update1 = new HashSet<NODE>();
        HashSet<NODE> update2 = new HashSet<NODE>(startNodes);
        HashSet<NODE> update3;
        foreach (NODE start in update2)
        {
            setNodeCost(start, 0f);
        }
        while (update2.Count > 0)
        {
            update3 = update1;
            update1 = update2;
            update2 = update3;
            update2.Clear();
            foreach (NODE node in update1)
            {
                // A node lowered earlier in this same wave is dropped from the next one, since it
                // is being expanded now with its latest cost.
                update2.Remove(node);
                float nodeCost = getNodeCost(node);
                System.Collections.Generic.IEnumerator<NODE> enumerator = getNeighbours(node);
                while (enumerator.MoveNext())
                {
                    NODE neighbour = enumerator.Current;
                    float tentativeCost = nodeCost + getLinkCost(node, neighbour);
                    // Example: start A with links A-B 2, A-C 5 and B-C 1. The first wave sets B to
                    // 2 and C to 5, the second lowers C to 3 through B, and the waves stop once
                    // nothing improves.
                    if (tentativeCost < getNodeCost(neighbour))
                    {
                        update2.Add(neighbour);
                        setNodeCost(neighbour, tentativeCost);
                    }
                }
            }
        }
    }
}
