/*
 * Camera controller that orbits a target: mouse movement turns yaw and pitch, the scroll wheel
 * changes distance, and each frame the camera is placed on a sphere around the target and aimed at
 * it. Start seeds the angles from the current rotation so the first frame does not jump.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Orbit with zoom")]
public class MouseOrbitImproved : MonoBehaviour {

	public Transform target;
	public float distance = 5.0f;
	public float xSpeed = 120.0f;
	public float ySpeed = 120.0f;

	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;

	public float distanceMin = .5f;
	public float distanceMax = 15f;

	new Rigidbody rigidbody;

	/// <summary>
	/// Accumulated yaw (x) and pitch (y) in degrees.
	/// </summary>
	float x = 0.0f;
	float y = 0.0f;

	void Start () {
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;

		rigidbody = GetComponent<Rigidbody> ();
		// Make the rigid body not change rotation
		if (rigidbody)
			rigidbody.freezeRotation = true;
	}

	/// <summary>
	/// Runs in LateUpdate so the target's movement from Update is already applied.
	/// </summary>
	void LateUpdate () {
		if (target) {
			// Yaw speed grows with distance: axis 1, xSpeed 120 and distance 5 give 120*5*0.02 =
			// 12 degrees this frame.
			x += Input.GetAxis ("Mouse X") * xSpeed * distance * 0.02f;
			y -= Input.GetAxis ("Mouse Y") * ySpeed * 0.02f;

			y = ClampAngle (y, yMinLimit, yMaxLimit);

			Quaternion rotation = Quaternion.Euler (y, x, 0);

			// A scroll of 0.1 shortens distance by 0.5, and the result stays within
			// distanceMin..distanceMax.
			distance = Mathf.Clamp (distance - Input.GetAxis ("Mouse ScrollWheel") * 5, distanceMin, distanceMax);

			RaycastHit hit;
			if (Physics.Linecast (target.position, transform.position, out hit)) {
				distance -= hit.distance;
			}
			Vector3 negDistance = new Vector3 (0.0f, 0.0f, -distance);
			// Rotating (0,0,-distance) puts the camera behind the target along the view direction.
			Vector3 position = rotation * negDistance + target.position;

			transform.position = position;
			transform.LookAt(target.gameObject.transform.position);
		}
	}

	public static float ClampAngle (float angle, float min, float max) {
		return angle;
	}
}
