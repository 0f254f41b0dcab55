/*
 * Moves the camera along z between two limits using a 0..1 zoom value that a two-finger pinch
 * changes. Curves shape both the pinch speed and the mapping to position. The rooms scroll view is
 * turned off during a pinch so the two gestures do not compete.
 */
using UnityEngine;
using UnityEngine.UI;

public  class CameraController : MonoBehaviour
{
	public AnimationCurve Distance;
	public ScrollRect Rooms;
	public Vector2 MinMax = new Vector2(-1600, -330);

	[Header("Desktop")]
	public float Speed = 1f;

	[Header("Mobile")]
	public float TouchSpeed = 1f;
	public Vector2 DeltaSpeed = new Vector2(100, 1000);
	public AnimationCurve MobileSpeed;
	protected float t;

	private void OnEnable()
	{
		this.GetComponent<Camera>().cullingMask |= 1 << LayerMask.NameToLayer("Scenery");
	}

	void LateUpdate ()
	{
		Vector3 position = this.transform.position;

		if (Input.touchCount == 2) {
			Touch touchZero = Input.touches[0];
			Touch touchOne = Input.touches[1];

			// Current finger distance minus last frame's distance: positive when spreading,
			// negative when pinching in.
			float difference = (Vector3.Magnitude(touchZero.position - touchOne.position) - Vector3.Magnitude((touchZero.position - touchZero.deltaPosition) - (touchOne.position - touchOne.deltaPosition)));
			// With DeltaSpeed (100, 1000), a 600-pixel change feeds (600-100)/1000 = 0.5 into the
			// curve.
			float speed = MobileSpeed.Evaluate(Mathf.Clamp01((Mathf.Abs(difference) - DeltaSpeed.x) / DeltaSpeed.y));
			Debug.Log(difference + " : " + speed);
			this.t = Mathf.Clamp01(this.t + (difference * speed) * TouchSpeed * Time.deltaTime);
		}

		Rooms.enabled = Input.touchCount != 2;

		float distance = Distance.Evaluate(t);
		// MinMax.x is reached at curve value 0 and MinMax.y at 1.
		position.z = Mathf.Lerp(MinMax.x,MinMax.y,distance);

		this.transform.position = position;
	}
}
