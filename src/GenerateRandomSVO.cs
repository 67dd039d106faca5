/*
 * On Start, empties chunk (0,0,0) of the assigned octree, sets five depth-2 diagonal cells solid,
 * then invokes onGenerated; without an octree it does nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class GenerateRandomSVO : MonoBehaviour
{
	public SparseVoxelOctree svo;
	public int iterations = 50;
	
	public SvoEvent onGenerated;
	
    void Start()
    {
		Generate();
	}
	
	public void Generate()
	{
		if (svo == null) return;
		
		// prepare
		svo.Set(0, 0, 0, 0, false);
		svo.Set(2, 0, 0, 0, true);
		svo.Set(2, 1, 1, 1, true);
		svo.Set(2, 2, 2, 2, true);
		svo.Set(2, 3, 3, 3, true);
		svo.Set(2, 4, 4, 4, true);
		
		onGenerated.Invoke(svo);
	}
}
