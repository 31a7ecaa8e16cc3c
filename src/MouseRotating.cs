/*
 * Orbits this object around target while exactly one touch is moving. Start seeds the yaw and
 * pitch from the current rotation and freezes any Rigidbody's rotation so physics does not turn
 * the object. Rotate adds the pointer-axis deltas to those angles and puts the object distance
 * units back from target along the new view.
 */
using UnityEngine;

public class MouseRotating : MonoBehaviour
{
	
	public Transform target;		
	float x;
	float y;
	public float distance = 10.0f;
	public float xSpeed = 250.0f;
	public float ySpeed = 120.0f;

	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;
	
	public bool canDrag=true;
	// Use this for initialization
	void Start () {
		
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		
		if (GetComponent<Rigidbody>()) {
			GetComponent<Rigidbody>().freezeRotation = true;
		}
	}
	
	void Update () {
		
		if (Input.touchCount == 1)
		{
			//Moving Function
			
			
			
			if (Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				Rotate();
			}
		}
		
	}
	
	void Rotate()
	{
		x += Input.GetAxis("Mouse X") * xSpeed * 0.02f;
		y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
		
		// Only pitch is limited; yaw grows freely with each drag.
		y = ClampAngle(y, yMinLimit, yMaxLimit);
		
		Quaternion rotation = Quaternion.Euler(y, x, 0);
		// With no rotation and distance 10, this puts the object 10 units behind target on the -Z
		// axis.
		Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
		
		transform.rotation = rotation;
		transform.position = position;
	}	
	
	/// <summary>
	/// Wraps by one turn when outside ±360, then clamps; e.g. 95 with limits -20 and 80 gives 80.
	/// </summary>
	static float ClampAngle (float angle, float min, float max) {
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
	
}
