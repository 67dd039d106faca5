/*
 * Holds an octree reference, forwards the octree's onChanged as onVoxelsChanged and reports each
 * reference swap through onReferenceChanged with the old and new octree. SvoCopy swaps in a
 * private instance owned here, destroyed when replaced or on destroy. LateUpdate drives
 * NotifyChanges, and OnValidate routes inspector edits through SharedSvo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public class SvoFilter : MonoBehaviour
{
	[Serializable]
	public class ChangeEvent: UnityEvent<SparseVoxelOctree, SparseVoxelOctree> {}
    
	public ChangeEvent onReferenceChanged = new ChangeEvent();
	public SparseVoxelOctree.ChangeEvent onVoxelsChanged = new SparseVoxelOctree.ChangeEvent();

	[SerializeField]
	private SparseVoxelOctree svo;
	
	private bool usingCopy = false;
	private SparseVoxelOctree lastSvo;
	
	public SparseVoxelOctree SvoCopy
	{
		get
		{
			// Only the first access copies; later accesses return the same private instance until
			// SharedSvo replaces it.
			if (!usingCopy)
            {
                SparseVoxelOctree copy;
                if (svo != null)
                {
                    copy = Instantiate(svo);
                }
                else
                {
                    // Without a source, the copy is a new octree with no chunks, depth 6 and one
                    // voxel per unit.
                    copy = SparseVoxelOctree.CreateInstance(new vec3i(0,0,0), 6, 1, Vector3.zero);
                }
                SetSvo(copy, true);
            }
			
			return svo;
		}
	}
    
    public SparseVoxelOctree SharedSvo
    {
        get
        {
			return svo;
        }
        set
        {
			if (value != lastSvo)
			{
				if (usingCopy)
				{
					// A private copy is owned here and destroyed when replaced; lastSvo holds it even
					// when the inspector has already written the new value into svo.
					Destroy(lastSvo);
				}
				
				SetSvo(value, false);
			}
        }
    }
	
	private void SetSvo(SparseVoxelOctree value, bool isCopy)
	{
		// Listeners move from the previous reference to the new one before onReferenceChanged
		// fires with both.
		SparseVoxelOctree oldSvo = lastSvo;
		lastSvo = svo = value;
		usingCopy = isCopy;
		
		StopListening(oldSvo);
		StartListening(value);
		
		onReferenceChanged.Invoke(oldSvo, value);
	}
	
	private void StartListening(SparseVoxelOctree svo)
	{
		if (svo != null)
		{
			svo.onChanged.AddListener(OnVoxelsChanged);
		}
	}
	
	private void StopListening(SparseVoxelOctree svo)
	{
		if (svo != null)
		{
			svo.onChanged.RemoveListener(OnVoxelsChanged);
		}
	}
	
	private void OnVoxelsChanged(SparseVoxelOctree svo, List<vec3i> changedChunks)
	{
		onVoxelsChanged.Invoke(svo, changedChunks);
	}
    
    void OnValidate()
    {
        SharedSvo = svo;
	}

    void OnEnable()
    {
        // Resyncs lastSvo with the serialized field and reports the current reference with no
        // previous one.
        StartListening(lastSvo = svo);
		
        onReferenceChanged.Invoke(null, svo);
    }
    
    void OnDisable()
    {
        StopListening(svo);
    }
    
    void OnDestroy()
    {
        if (usingCopy)
        {
            Destroy(svo);
        }
    }
	
    void LateUpdate()
    {
		if (svo != null)
		{
			svo.NotifyChanges();
		}
	}
}
