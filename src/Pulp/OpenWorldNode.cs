/*
 * Makes a GameObject a node of the open-world graph; loading the node loads every other
 * ContentLoader on the same GameObject. While enabled, the node stays registered with one manager,
 * its explicit one or else the default, and switches when the field or the default manager
 * changes. The manager writes the node's distance to the core through SetDistanceToCore and calls
 * Load or Unload. The node reports core-flag changes through its events and supplies its neighbour
 * list and path costs.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Pulp
{
    /// <summary> Central point of a cluster of assets loaded accoridng to a manager's distance parameters. 
    /// Such assets are the ones linked to the node's children content-loaders. </summary>
    [DisallowMultipleComponent]
    public class OpenWorldNode : CompositeContentLoaderBase
    {
        //=========================================================================//
        //==== VARS ===============================================================//

        [Header("Parameters (Set manager to 'None' to use default one)")]
        [SerializeField]
        OpenWorldManager manager;

        /// <summary>
        /// At runtime, change it through IsCoreNode so the manager hears the change. An inspector
        /// edit reaches the manager through OnValidate re-registering the node.
        /// </summary>
        [SerializeField]
        bool isCoreNode;

        /// <summary>
        /// The manager this node is actually registered with, which may be the default while
        /// manager is null; null when not registered.
        /// </summary>
        OpenWorldManager registeredManager;

        [SerializeField]
        List<Neighbour> neighbours = new List<Neighbour>();

        [Header("Node Events")]
        public OpenWorldNodeEvent onBecomesCoreNode = new OpenWorldNodeEvent();
        public OpenWorldNodeEvent onBecomesNonCoreNode = new OpenWorldNodeEvent();
        [Space]
        public FloatEvent onDistanceToCoreChange = new FloatEvent();
        /// <summary>
        /// Infinity until a manager writes a distance.
        /// </summary>
        float distanceToCore = Mathf.Infinity;

        //=========================================================================//
        //===TYPES=================================================================//

        [System.Serializable]
        public class Neighbour
        {
            public OpenWorldNode node;

            public float pathCost = 1;

            //===============================================================//

            public Neighbour() { }

            public Neighbour(OpenWorldNode node) { this.node = node; }

            public Neighbour(OpenWorldNode node, float pathCost)
            {
                this.node = node;
                this.pathCost = pathCost;
            }
        }

        //=========================================================================//
        //==== GET & SET ==========================================================//

        public OpenWorldManager Manager
        {
            get { return manager ?? OpenWorldManager.Default; }
            set
            {
                if (value != manager)
                {
                    UnregisterFromManager();

                    manager = value;

                    // The old registration is dropped even when the node is inactive. The new one
                    // is made only while active; otherwise OnEnable registers later.
                    if (isActiveAndEnabled) RegisterTo(value ?? OpenWorldManager.Default);
                }
            }
        }

        public bool IsCoreNode
        {
            get { return isCoreNode; }
            set
            {
                if (value != isCoreNode)
                {
                    isCoreNode = value;
                    // Raised only on an actual change; the manager listens to these to keep its
                    // core set current.
                    if (value) onBecomesCoreNode.Invoke(this);
                    else onBecomesNonCoreNode.Invoke(this);
                }
            }
        }

        public float DistanceToCore
        {
            get { return distanceToCore; }
            private set { SetDistanceToCore(value); }
        }

        public List<Neighbour> Neighbours { get { return neighbours; } set { neighbours = value; } }

        public IEnumerable<OpenWorldNode> NeighbourNodes
        {
            get { return new Enumerable<OpenWorldNode>(GetNeighbourNodesEnumerator); }
        }
        public IEnumerator<OpenWorldNode> GetNeighbourNodesEnumerator()
        {
            for (int i = 0; i < neighbours.Count; ++i)
            {
                Neighbour n = neighbours[i];
                if (n != null && n.node != null) yield return n.node;
            }
        }

        //=========================================================================//

        public float GetPathCostToNeighbour(OpenWorldNode neighbour)
        {
            // The neighbour must be in the list, or Find returns null and reading pathCost throws.
            // If several entries hold it, the first entry's cost is used.
            return neighbours.Find(n => n.node == neighbour).pathCost;
        }

        public override IEnumerable<ContentLoader> GetChildLoaders()
        {
            List<ContentLoader> loaders = new List<ContentLoader>();
            // Collects every ContentLoader on this GameObject, including this one, which is then
            // removed so the node doesn't run or wait on itself.
            GetComponents<ContentLoader>(loaders);
            loaders.Remove(this);
            return loaders;
        }

        //=========================================================================//

        public void SetCore()
        {
            IsCoreNode = true;
        }

        public void SetNonCore()
        {
            IsCoreNode = false;
        }

        //=========================================================================//
        //==== METHODS ============================================================//

        protected virtual void OnValidate()
        {
            // Re-registering after an inspector edit applies a changed manager field. It also
            // re-reads isCoreNode, since Register adds the node to the core set from its current
            // flag.
            if (Application.isPlaying && isActiveAndEnabled) RegisterTo(Manager);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Listened to only while enabled, so a node without an explicit manager can follow a
            // new default.
            OpenWorldManager.onDefaultInstanceChanged.AddListener(OnDefaultManagerChanged);

            RegisterTo(Manager);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            OpenWorldManager.onDefaultInstanceChanged.RemoveListener(OnDefaultManagerChanged);

            UnregisterFromManager();
        }

        void OnDefaultManagerChanged()
        {
            // Ignored when an explicit manager is set.
            if (manager == null && isActiveAndEnabled) RegisterTo(OpenWorldManager.Default);
        }

        void RegisterTo(OpenWorldManager manager)
        {
            // Keeps the node registered with at most one manager.
            UnregisterFromManager();

            if (manager != null)
            {
                manager.Register(this, SetDistanceToCore);
                registeredManager = manager;
            }
        }

        void UnregisterFromManager()
        {
            if (registeredManager != null)
            {
                registeredManager.Unregister(this);
                registeredManager = null;
            }
        }

        void SetDistanceToCore(float value)
        {
            // Negative distances become 0, and an unchanged value raises no event.
            if (value < 0) value = 0;
            if (value != distanceToCore)
            {
                distanceToCore = value;
                onDistanceToCoreChange.Invoke(value);
            }
        }

        //=========================================================================//
        //===EDITOR=ONLY===========================================================//

        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;
            Vector3 position = transform.position;
            for (int i = neighbours.Count - 1; i >= 0; --i)
            {
                if (neighbours[i] == null) continue;

                OpenWorldNode n = neighbours[i].node;
                if (n == null) continue;

                Gizmos.DrawLine(position, neighbours[i].node.transform.position);
            }
        }
    }
}
