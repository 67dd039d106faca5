/*
 * Turns a loading request into a priority based on how far the requester's open-world node is from
 * the core. GetPriority finds the node with SearchNode and maps its DistanceToCore linearly from
 * closeRangePriority to farRangePriority.
 */
using UnityEngine;

namespace Pulp
{
    public class OpenWorldDistanceBasedAssetBundlePriorityProvider : AssetBundlePriorityProvider
    {
        //=====================================================================//
        //==== PARAMS =========================================================//

        public enum NodeSearchMode
        {
            LookForSceneLoaderNode,
            LookForParentNodeInHierarchy,
            LookForParentThenSceneLoaderNode,
        }

        //=====================================================================//
        //==== VARS ===========================================================//

        public NodeSearchMode nodeSearchMode = NodeSearchMode.LookForSceneLoaderNode;
        [Space]
        public float closeRange = 1;
        public float farRange = 5;
        [Space]
        public int closeRangePriority = 100;
        public int farRangePriority = 0;

        //=====================================================================//
        //==== METHODS ========================================================//

        public override int GetPriority(AssetBundlePriorityProvider.Params param)
        {
            OpenWorldNode node = SearchNode(param.source);
            float distance = node != null ? node.DistanceToCore : Mathf.Infinity;
            distance = Mathf.Clamp(distance, closeRange, farRange);
            // With the defaults, distance 2 gives t = 0.25 and priority 75. Anything at or below 1
            // gives 100, and anything at or beyond 5, including no node (infinity), gives 0.
            return Mathf.RoundToInt(Mathf.Lerp(closeRangePriority, farRangePriority, Mathf.InverseLerp(closeRange, farRange, distance)));
        }

        protected OpenWorldNode SearchNode(Object source)
        {
            Component component = source as Component;
            if (component == null) return null;

            OpenWorldNode node = null;

            // Both modes other than LookForSceneLoaderNode first check the source's own object and
            // its parents.
            if (nodeSearchMode != NodeSearchMode.LookForSceneLoaderNode)
            {
                node = component.GetComponentInParent<OpenWorldNode>();
                if (node != null) return node;
            }

            if (nodeSearchMode != NodeSearchMode.LookForParentNodeInHierarchy)
            {
                // Otherwise, or when LookForParentThenSceneLoaderNode found no parent node, the
                // node is taken from above the loader of the scene that contains the source.
                SceneLoader loader = SceneLoader.GetLoaderForScene(component.gameObject.scene.name);
                if (loader != null) node = loader.GetComponentInParent<OpenWorldNode>();
            }

            return node;
        }
    }
}
