using UnityEngine;

/// <summary>
/// Polls the sibling index every frame, including in edit mode, and raises onSiblingIndexChange
/// whenever the index differs from the last one seen.
/// </summary>
[ExecuteInEditMode]
public class SiblingIndexChangeNotifier : MonoBehaviour
{
	private Transform t;
	
	public IntEvent onSiblingIndexChange = new IntEvent();
	
	/// <summary>
	/// A value of -1 is never a real index, so the first Update fires.
	/// </summary>
	private int lastSiblingIndex = -1;
	
	private void Awake()
	{
		t = transform;
	}
	private void Update()
	{
		int siblingIndex = t.GetSiblingIndex();
		if(siblingIndex != lastSiblingIndex)
		{
			onSiblingIndexChange.Invoke(siblingIndex);
			lastSiblingIndex = siblingIndex;
		}
	}
}
