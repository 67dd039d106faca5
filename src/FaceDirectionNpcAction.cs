/*
 * Turns the Npc a little each frame toward this object's own rotation until the angle between them
 * is within tolerance.
 */
using System.Collections;

using UnityEngine;

public class FaceDirectionNpcAction : NpcAction
{
	public float tolerance = 0;
	public float speed = 2;

	protected override IEnumerator InternalExecuteAction(Npc npc)
	{
		Quaternion targetAngle = this.transform.rotation;
		Transform npcTransform = npc.transform;
		Quaternion npcAngle = npcTransform.rotation;

		while ( Quaternion.Angle( npcAngle , targetAngle ) > tolerance )
		{
			npcAngle = Quaternion.Slerp( npcAngle , targetAngle , Time.deltaTime * speed );
			npcTransform.rotation = npcAngle;
			yield return null;
			// Reading the rotation again after the yield picks up any change other code made
			// during the frame.
			npcAngle = npcTransform.rotation;
		}
	}
}
