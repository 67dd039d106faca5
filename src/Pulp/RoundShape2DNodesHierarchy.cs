/*
 * Builds a parent/child index over the nodes of a RoundShape2D, linking each node to the node
 * whose name matches its parentName. Refresh clears the three structures and rebuilds them from
 * the shape's node list, and the constructor runs it once. After the shape's nodes or names
 * change, Refresh must be called again before the queries reflect the change. TryGetParent and
 * TryGetChildren read the maps directly, while the enumeration, the Execute helpers and
 * IsDescendant walk them recursively or upward.
 */
using System;
using System.Collections.Generic;

namespace Pulp
{
    public class RoundShape2DNodesHierarchy
    {
        private RoundShape2D shape;

        /// <summary>
        /// Holds the nodes without a resolvable parent, in reverse order of the shape's node list.
        /// </summary>
        private List<RoundShape2D.Node>                      rootNodes  = new List<RoundShape2D.Node>();
        private Dictionary<RoundShape2D.Node, RoundShape2D.Node>       parentsMap = new Dictionary<RoundShape2D.Node, RoundShape2D.Node>();
        private Dictionary<RoundShape2D.Node, List<RoundShape2D.Node>> childrenMap = new Dictionary<RoundShape2D.Node, List<RoundShape2D.Node>>();


        public RoundShape2DNodesHierarchy(RoundShape2D shape)
        {
            this.shape = shape;
            Refresh();
        }


        public void Refresh()
        {
            rootNodes.Clear();
            parentsMap.Clear();
            childrenMap.Clear();

            // A null shape leaves all three structures empty, so every query returns false or
            // yields nothing.
            if (shape == null)
            {
                return;
            }

            // The list is walked backwards, so when two nodes share a name the one earlier in the
            // list is written last and wins as the parent target. Nodes with a null or empty name
            // can never be found as parents.
            Dictionary<string, RoundShape2D.Node> nodesByName = new Dictionary<string, RoundShape2D.Node>();
            List<RoundShape2D.Node> nodes = shape.Nodes;
            for (int i = nodes.Count - 1; i >= 0; --i)
            {
                var node = nodes[i];
                if (!String.IsNullOrEmpty(node.name))
                {
                    nodesByName[node.name] = node;
                }
            }

            // A node becomes a root when its parentName is empty or matches no named node. Because
            // of the backward walk, children lists end up in reverse list order. A node whose
            // parentName is its own name becomes both its own parent and its own child.
            for (int i = nodes.Count - 1; i >= 0; --i)
            {
                var node = nodes[i];
                RoundShape2D.Node parent;
                if (!String.IsNullOrEmpty(node.parentName) && nodesByName.TryGetValue(node.parentName, out parent))
                {
                    // Add throws if the same node instance appears twice in the list with a
                    // resolvable parent.
                    parentsMap.Add(node, parent);
                    List<RoundShape2D.Node> nodeChildren;
                    if (!childrenMap.TryGetValue(parent, out nodeChildren))
                    {
                        childrenMap.Add(parent, nodeChildren = new List<RoundShape2D.Node>(2));
                    }
                    nodeChildren.Add(node);
                }
                else
                {
                    rootNodes.Add(node);
                }
            }
        }


        public bool TryGetParent(RoundShape2D.Node node, out RoundShape2D.Node parent)
        {
            return parentsMap.TryGetValue(node, out parent);
        }


        public bool TryGetChildren(RoundShape2D.Node node, out List<RoundShape2D.Node> children)
        {
            return childrenMap.TryGetValue(node, out children);
        }


        /// <summary>
        /// Traverses depth-first in pre-order: each child is yielded before its own descendants,
        /// and children come in their stored order. The starting node itself is never yielded.
        /// </summary>
        public IEnumerator<RoundShape2D.Node> EnumerateAllChildrenOf(RoundShape2D.Node node)
        {
            RoundShape2D.Node parent;
            TryGetParent(node, out parent);
            List<RoundShape2D.Node> children;
            if (!TryGetChildren(node, out children))
            {
                yield break;
            }

            int childCount = children.Count;
            for (int i = 0; i < childCount; ++i)
            {
                RoundShape2D.Node child = children[i];
                yield return child;

                // Avoid looping.
                if (child == parent)
                {
                    // A child that is also this node's parent, as when two nodes name each other
                    // or a node names itself, is yielded once but not descended into.
                    continue;
                }

                IEnumerator<RoundShape2D.Node> childEnum = EnumerateAllChildrenOf(child);
                while (childEnum.MoveNext())
                {
                    yield return childEnum.Current;
                }
            }
        }


        /// <summary>
        /// The action runs on node first, then on its descendants in EnumerateAllChildrenOf order.
        /// </summary>
        public void ExecuteOnNodeAndItsDescendants(RoundShape2D.Node node, Action<RoundShape2D.Node> action)
        {
            action(node);
            ExecuteOnDescendantsOf(node, action);
        }


        public void ExecuteOnDescendantsOf(RoundShape2D.Node node, Action<RoundShape2D.Node> action)
        {
            IEnumerator<RoundShape2D.Node> childEnum = EnumerateAllChildrenOf(node);
            while (childEnum.MoveNext())
            {
                action(childEnum.Current);
            }
        }


        /// <summary>
        /// Returns true when n2 is reached by walking parent links upward from n1, so n1 itself
        /// does not count as a match. The walk ends when TryGetParent fails at a root.
        /// </summary>
        public bool IsDescendant(RoundShape2D.Node n1, RoundShape2D.Node n2)
        {
            RoundShape2D.Node n = n1;
            while (TryGetParent(n, out n))
            {
                if (n == n2)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
