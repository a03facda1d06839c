using UnityEngine;

public class RotateMe : MonoBehaviour {
	
	public Vector3 AXIS = Vector3.up;
	public float speed = 1;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		// Angle is in degrees per second around the local axis.
		transform.RotateAroundLocal(AXIS, Time.deltaTime * speed);
	}
}
