/*
 * Shows a shot from an actor: a beam draws a world-space line from the actor to this object,
 * otherwise the object eases in from the actor over one second.
 */
using UnityEngine;

public class AirshipProjectile : MonoBehaviour
{
	[SerializeField]
	private bool isBeam;
	[SerializeField]
	private LineRenderer line;

	public void Populate (Transform actor)
	{
		if (isBeam)
		{
			line.positionCount = 2;
			line.SetPosition (0, actor.position);
			line.useWorldSpace = true;
			line.SetPosition (1, transform.position);
		}
		else
		{
			iTween.MoveFrom (gameObject, iTween.Hash ("position", actor.position,
				"time", 1, "easetype", iTween.EaseType.easeInQuad));
		}
	}
}
