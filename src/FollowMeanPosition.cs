using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the game object follow the average position of a set of transforms
/// </summary>
[ExecuteInEditMode]
public class FollowMeanPosition : MonoBehaviour
{
    public List<Transform> transforms = new List<Transform>();
	Transform _transform;

	void Awake ()
	{
		_transform = transform;
	}

	void Update ()
	{
		int count = 0;
		Vector3 averagePosition = Vector3.zero;
		foreach (var t in transforms)
		{
			// Null entries are left out of both the sum and the count; when every entry is null,
			// the position stays unchanged.
			if (t != null)
			{
				count++;
				averagePosition += t.position;
			}
		}

        if (count > 0)
            _transform.position = (1f / count) * averagePosition;
	}
}
