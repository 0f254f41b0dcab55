/*
 * Turns this UI each frame to face the same way as the map camera, and retries the lookup by name
 * while no camera is held.
 */
using UnityEngine;
using UnityEngine.UI;

public  class BillboardWorldSpaceUI : MonoBehaviour
{
	[SerializeField] Image image;
	Camera cam;

	void Start () 
	{
		MapCameraController map = GameObject.Find("Camera_Pivot").GetComponent<MapCameraController>();
		this.cam = map.mapCam;
	}
	void Update ()
	{
		if (cam) {
			transform.LookAt(transform.position + cam.transform.rotation * Vector3.back,
				cam.transform.rotation * Vector3.up);
		}
		else {
			MapCameraController map = GameObject.Find("Camera_Pivot").GetComponent<MapCameraController>();
			this.cam = map.mapCam;
		}
	}
}
