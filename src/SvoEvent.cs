/*
 * Serializable UnityEvent that carries a SparseVoxelOctree, so handlers can be wired in the
 * inspector.
 */
using UnityEngine;

[System.Serializable]
public class SvoEvent : UnityEngine.Events.UnityEvent<SparseVoxelOctree> { }
