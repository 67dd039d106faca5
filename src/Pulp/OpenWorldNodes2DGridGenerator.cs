/*
 * Fills localBounds with an xCount by zCount grid of OpenWorldNode objects under this transform,
 * then links every node to its up to eight grid neighbours with a symmetric path cost. Generate
 * destroys the previous nodes through Clear, creates each node from the prefab or from a bare
 * GameObject, places it at its cell centre, optionally overrides its manager, trigger condition
 * and box collider, drops it onto the terrain, and stores it in the flat nodes array. A second
 * pass reads that array to link the nodes. OnValidate clamps the inputs and sets the dirty flag,
 * which Generate clears.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using HeavyDutyInspector;

namespace Pulp {
	public class OpenWorldNodes2DGridGenerator : MonoBehaviour {

		[HideConditional("useNodePrefab", true)]
		public OpenWorldNode nodePrefab;

		[HideConditional("displayManagerInInspector", true)]
		public OpenWorldManager manager;

		[HideConditional("displayTriggerConditionInInspector", true)]
		public GameObjectCondition triggerCondition;

		public TerrainCollider alignOnTerrain;

		[Header("Path-Cost Calculation")]
		public float pathCostBase;
		public bool ignoreVerticalDistance;

		[Header("Generation")]
		public bool autoRefresh;
		/// <summary>
		/// Flat row-major store, serialized with the component, that SetNode and GetNode index by
		/// the current zCount.
		/// </summary>
		[SerializeField, HideInInspector] OpenWorldNode[] nodes;

		[Header("Nodes Options")]
		public bool useNodePrefab = true;
		[HideConditional("useNodePrefab", true)]
		public bool overrideManager = true;
		[HideConditional("useNodePrefab", true)]
		public bool overrideTriggerCondition = true;
		[HideConditional("useNodePrefab", true)]
		public bool overrideBoxCollider = true;

		[Header("Positioning")]
		public Bounds localBounds = new Bounds(Vector3.zero, new Vector3(20, 5, 20));
		[Range(0, 1)]
		public float verticalAlignment = 0.5f;
		public int xCount = 4;
		public int zCount = 4;
		public float pathCostDistanceFactor = 1;

		[HideInInspector] public bool displayManagerInInspector = true;
		[HideInInspector] public bool displayTriggerConditionInInspector = true;
		
		[SerializeField, HideInInspector] bool dirty = true;

		public bool IsDirty {
			get { return dirty; }
		}

		public void SetDirty() {
			dirty = true;
		}

		void SetNode(int x, int z, OpenWorldNode value) {
			nodes[x * zCount + z] = value;
		}

		/// <summary>
		/// With zCount 4, cell (2, 3) sits at index 2 * 4 + 3 = 11.
		/// </summary>
		public OpenWorldNode GetNode(int x, int z) {
			return nodes[x * zCount + z];
		}

		void OnValidate() {
			if (xCount < 0) {
				xCount = 0;
			}
			if (zCount < 0) {
				zCount = 0;
			}

			Vector3 s = localBounds.size;
			if (s.x < 0) s.x = 0;
			if (s.y < 0) s.y = 0;
			if (s.z < 0) s.z = 0;
			localBounds.size = s;

			verticalAlignment = Mathf.Clamp01(verticalAlignment);

			// Each flag holds exactly when Generate would write that field onto the nodes: on
			// override, or always when no prefab is used.
			displayManagerInInspector = overrideManager || !useNodePrefab;
			displayTriggerConditionInInspector = overrideTriggerCondition || !useNodePrefab;

			dirty = true;
		}

		public void Clear() {
			if (nodes != null) {
				foreach (OpenWorldNode n in nodes) {
					if (n != null) {
						DestroyImmediate(n.gameObject, true);
					}
				}
				nodes = null;
			}
		}

		public void Generate() {
			// The flag is cleared before the parameter check, so a run that returns early for a
			// zero count or a missing prefab still counts as refreshed and leaves nodes null.
			dirty = false;

			// Clear previously existing nodes
			Clear();
			
			// Check parameters
			if (xCount <= 0 || zCount <= 0 || (useNodePrefab && nodePrefab == null)) {
				return;
			}

			// Compute parameters
			Vector3 min = localBounds.min;
			Vector3 size = localBounds.size;
			
			// Compute stride of a single node
			float xStride = size.x / xCount;
			// A 20-unit wide localBounds split into 4 columns gives a stride of 5.
			float zStride = size.z / zCount;

			// Compute position of the first nodes
			Vector3 firstCenterPosition = new Vector3(0, min.y + verticalAlignment * size.y, 0);

			// Create
			Vector3 centerPosition = firstCenterPosition;
			// The collider is shifted opposite to the vertical alignment so its box still spans
			// the full height of localBounds: with alignment 0 the node sits at the bottom and the
			// collider centre is raised by half the height.
			Vector3 colliderCenter = new Vector3(0, (0.5f - verticalAlignment) * size.y, 0);
			Vector3 colliderSize = new Vector3(xStride, size.y, zStride);
			nodes = new OpenWorldNode[xCount * zCount];
			for (int x = xCount - 1; x >= 0; x--) {
				// Cell centres sit half a stride inside each cell: with min.x -10 and stride 5,
				// column 0 lands at -7.5 and column 3 at 7.5.
				centerPosition.x = min.x + (x + 0.5f) * xStride;
				for (int z = zCount - 1; z >= 0; z--) {
					centerPosition.z = min.z + (z + 0.5f) * zStride;

					// Crreate the node object
					OpenWorldNode node = InstantiateNode();
					Object nodeAsObject = node.gameObject;
					nodeAsObject.name = nodeAsObject.name + " (" + x + ", " + z + ")";
					
					// Put the node under the transform, with correct position
					Transform nodeTransform = node.transform;
					nodeTransform.SetParent(transform, false);
					nodeTransform.localPosition = centerPosition;

					// Set relative manajer
					if (overrideManager || !useNodePrefab) {
						node.Manager = manager;
					}

					// Set trigger condition appropriately
					if (overrideTriggerCondition || !useNodePrefab) {
						EnterExitTrigger trigger = node.GetComponent<EnterExitTrigger>();
						if (trigger != null) {
							trigger.condition = triggerCondition;
						}
					}

					// Update trigger (colliders) center and size
					if (overrideBoxCollider || !useNodePrefab) {
						BoxCollider collider = node.GetComponent<BoxCollider>();
						if (collider != null) {
							collider.center = colliderCenter;
							collider.size = colliderSize;
						}
					}

					// Align with terrain
					if (alignOnTerrain != null) {
						Ray ray = new Ray(node.transform.position, Vector3.down);
						RaycastHit hit;
						bool found = true;
						// Casts down from the node first, then up if nothing was hit, so nodes
						// below the terrain are also lifted onto it; with no hit either way the
						// node keeps its grid height.
						if (!alignOnTerrain.Raycast(ray, out hit, Mathf.Infinity)) {
							ray.direction = Vector3.up;
							if (!alignOnTerrain.Raycast(ray, out hit, Mathf.Infinity)) {
								found = false;
							}
						}
						if (found) {
							node.transform.position = hit.point;
						}
					}

					// Add the node to the internal list
					SetNode(x, z, node);

					// Let the node empty its neighbour list
					node.Neighbours = new List<OpenWorldNode.Neighbour>();
				}
			}


			// Generate the neigbour list
			for (int x = xCount - 1; x > 0; x--) {
				// Each inner cell links to its west, south and south-west cells, and also links
				// west to south for the other diagonal; in a 2 by 2 grid this gives four links,
				// and the two edge loops below add the last two, six in all.
				for (int z = zCount - 1; z > 0; z--) {
					OpenWorldNode nnode = GetNode(x, z);

					OpenWorldNode wnode = GetNode(x - 1, z);
					OpenWorldNode snode = GetNode(x, z - 1);

					OpenWorldNode swnode = GetNode(x - 1, z - 1);

					// Connect the nodes, in grid neighbour
					Link(snode, nnode);
					Link(wnode, nnode);
					Link(swnode, nnode);
					Link(wnode, snode);
				}
			}

			// Connect edges edges
			for (int x = xCount - 1; x > 0; x--) {
				// The inner loop never links along row z = 0 or column x = 0, so these loops add
				// those straight links.
				Link(GetNode(x - 1, 0), GetNode(x, 0));
			}
			for (int z = zCount - 1; z > 0; z--) {
				Link(GetNode(0, z - 1), GetNode(0, z));
			}
		}

		float GetCost(OpenWorldNode n1, OpenWorldNode n2) {
			Vector3 push = n1.transform.localPosition - n2.transform.localPosition;
			if (ignoreVerticalDistance) {
				push.y = 0;
			}
			float dist = push.magnitude;
			// Cost grows linearly with distance: base 1 and factor 1 give 6 for neighbours 5 apart
			// and about 8.07 for a diagonal.
			return pathCostBase + pathCostDistanceFactor * dist;
		}

		OpenWorldNode InstantiateNode() {
			OpenWorldNode node;
			if (useNodePrefab) {
				node = Instantiate(nodePrefab);
				// Drops the suffix Unity appends to instantiated copies, so that the grid
				// coordinates appended later follow the prefab name.
				node.gameObject.name = nodePrefab.name;
			} else {
				node = new GameObject("Node", new System.Type[] { typeof(BoxCollider), typeof(EnterExitTrigger), typeof(OpenWorldNode) }).GetComponent<OpenWorldNode>();
				EnterExitTrigger trigger = node.GetComponent<EnterExitTrigger>();

				// Connect trigger events to node methods
				trigger.onCollided.AddListener(node.SetCore);
				trigger.onEmpty.AddListener(node.SetNonCore);
			}
			return node;
		}

		void Link(OpenWorldNode n1, OpenWorldNode n2) {
			float dist = GetCost(n1, n2);
			n1.Neighbours.Add(new OpenWorldNode.Neighbour(n2, dist));
			// Both directions share one cost, so a link looks the same from either node.
			n2.Neighbours.Add(new OpenWorldNode.Neighbour(n1, dist));
		}

		void OnDrawGizmosSelected() {
			Gizmos.color = Color.yellow;
			GizmosUtils.DrawWireCube(transform, localBounds);
		}

		public enum Alignment {
			Center, Min, Max
		}

	}

}
