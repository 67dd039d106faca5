/*
 * Decides which open-world nodes to load or unload from their path distance to the core nodes.
 * Each node registers with a callback that writes its distance, and the manager tracks core nodes
 * through their core-change events. Changes to registrations, core nodes or distance settings only
 * mark the manager dirty. LateUpdate then runs one Refresh, which computes costs over the
 * registered neighbour graph, writes each node's distance and loads or unloads it.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

namespace Pulp
{
    /// <summary> Manages parent-nodes to load and unload child-nodes and/or their linked assets according to distance from a 'core node' ('cause everything can't load at once). </summary>
    public class OpenWorldManager : DefaultableBehaviour<OpenWorldManager>
    {
        //=========================================================================//
        //==== VARS ===============================================================//

        [Header("Parameters")]
        [SerializeField]
        float loadDistance = 3;
        [SerializeField]
        float unloadDistance = 5;

        [Header("Events")]
        public FloatEvent onLoadDistanceChanged = new FloatEvent();
        public FloatEvent onUnloadDistanceChanged = new FloatEvent();
        [Space]
        public OpenWorldNodeEvent onNodeRegistered = new OpenWorldNodeEvent();
        public OpenWorldNodeEvent onNodeUnregistered = new OpenWorldNodeEvent();
        [Space]
        public UnityEvent onWillRefresh = new UnityEvent();
        public UnityEvent onRefreshed = new UnityEvent();

        bool isDirty = true;

        /// <summary>
        /// Every registered node, with the callback that sets its DistanceToCore; the keys also
        /// form the graph Refresh searches.
        /// </summary>
        Dictionary<OpenWorldNode, Action<float>> /* setDistanceToCore */
            registeredNodes = new Dictionary<OpenWorldNode, Action<float>>();
        /// <summary>
        /// Registered nodes currently flagged as core, passed to the cost search alongside all
        /// registered nodes.
        /// </summary>
        HashSet<OpenWorldNode> coreNodes = new HashSet<OpenWorldNode>();

        //=========================================================================//

        public float LoadDistance
        {
            get { return loadDistance; }
            set
            {
                // Negative values become 0. Assigning the current value raises no event and causes
                // no refresh.
                if (value < 0) value = 0;
                if (value != loadDistance)
                {
                    loadDistance = value;

                    isDirty = true;

                    onLoadDistanceChanged.Invoke(value);
                }
            }
        }

        public float UnloadDistance
        {
            get { return unloadDistance; }
            set
            {
                if (value < 0) value = 0;
                if (value != unloadDistance)
                {
                    unloadDistance = value;

                    isDirty = true;

                    onUnloadDistanceChanged.Invoke(value);
                }
            }
        }

        public bool IsDirty { get { return isDirty; } }

        //=========================================================================//

        void OnValidate()
        {
            loadDistance = Mathf.Max(0, loadDistance);
            unloadDistance = Mathf.Max(0, unloadDistance);

            isDirty = true;

            // Events are raised only in play mode; in the editor, inspector edits just set the
            // flag.
            if (Application.isPlaying)
            {
                onLoadDistanceChanged.Invoke(loadDistance);
                onUnloadDistanceChanged.Invoke(unloadDistance);
            }
        }

        void OnEnable()
        {
            isDirty = true;
        }

        void LateUpdate()
        {
            if (isDirty) Refresh();
        }

        public void SetDirty()
        {
            isDirty = true;
        }

        public void Register(OpenWorldNode node, Action<float> setDistanceToCore)
        {
            if (node == null || registeredNodes.ContainsKey(node)) return;

            registeredNodes.Add(node, setDistanceToCore);
            // A node that is already core when it registers joins the core set here, since no
            // event fires for a state it already has.
            if (node.IsCoreNode) coreNodes.Add(node);

            node.onBecomesCoreNode.AddListener(OnNodeBecomesCore);
            node.onBecomesNonCoreNode.AddListener(OnNodeBecomesNonCore);

            isDirty = true;
            onNodeRegistered.Invoke(node);
        }

        public void Unregister(OpenWorldNode node)
        {
            if (node == null || !registeredNodes.Remove(node)) return;

            coreNodes.Remove(node);

            node.onBecomesCoreNode.RemoveListener(OnNodeBecomesCore);
            node.onBecomesNonCoreNode.RemoveListener(OnNodeBecomesNonCore);

            isDirty = true;
            onNodeUnregistered.Invoke(node);
        }

        void OnNodeBecomesCore(OpenWorldNode node)
        {
            // Marks dirty only if the set actually changed; |= keeps any refresh already pending.
            isDirty |= coreNodes.Add(node);
        }

        void OnNodeBecomesNonCore(OpenWorldNode node)
        {
            isDirty |= coreNodes.Remove(node);
        }

        void Refresh()
        {
            onWillRefresh.Invoke();

            // Cleared before the work, so changes made during this refresh, for example by a
            // node's Load, mark it dirty again and cause another refresh next frame.
            isDirty = false;

            Dictionary<OpenWorldNode, float> closeNodes = ReversedAStar.CalculateCosts(
                registeredNodes.Keys,
                coreNodes,
                GetNodeNeighbours,
                GetNodeToNeighbourPathCost);

            //update node info
            foreach (var p in closeNodes)
            {
                // Only nodes in the cost result are updated; the others keep their previous
                // distance and load state.
                OpenWorldNode node = p.Key;
                float distToCore = p.Value;

                Action<float> setDistanceToCore;
                if (!registeredNodes.TryGetValue(node, out setDistanceToCore))
                    continue;

                setDistanceToCore(distToCore);
                // Nothing changes between the two distances, which keeps nodes from toggling near
                // a limit. With 3 and 5, distance 2 loads a node, 4 leaves it as it is, and 6
                // unloads it.
                if (distToCore <= loadDistance)
                {
                    node.Load();
                }
                else if (distToCore > unloadDistance)
                {
                    node.Unload();
                }
            }

            onRefreshed.Invoke();
        }

        IEnumerator<OpenWorldNode> GetNodeNeighbours(OpenWorldNode node)
        {
            // Neighbours that are null, have no node or are not registered with this manager are
            // left out of the graph.
            foreach (OpenWorldNode.Neighbour neighbour in node.Neighbours)
                if (neighbour != null && neighbour.node != null && registeredNodes.ContainsKey(neighbour.node))
                    yield return neighbour.node;
        }

        float GetNodeToNeighbourPathCost(OpenWorldNode node, OpenWorldNode neighbour)
        {
            return node.GetPathCostToNeighbour(neighbour);
        }
    }

    /// <summary>
    /// Serializable so Unity can store and show listeners for this event.
    /// </summary>
    [Serializable]
    public class OpenWorldNodeEvent : UnityEvent<OpenWorldNode> { }
}
