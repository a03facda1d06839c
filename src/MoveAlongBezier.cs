/*
 * Moves this object along a Bezier path, covering one section per unit of accumulated time scaled
 * by speed. Start reads the world positions of the path's points and handles once, so later edits
 * to the path are not followed. Update turns the time into a section index and a fraction, places
 * the object on that section's cubic curve, and can turn it about z to follow the tangent. ToStart
 * resets it to the first point.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveAlongBezier : MonoBehaviour {
	
	public float speed = 1.0f;
	public GameObject bezier;

	public bool rotateWithBezier;
	
	private int numSections;
	private int numPoints;

	private List<Vector3> controlPoints = new List<Vector3>();
	private List<Vector3> controlsIn = new List<Vector3>();
	private List<Vector3> controlsOut = new List<Vector3>();
	private bool loop;

	public bool paused;
	float time;

	// Use this for initialization

	void Start () {
				
	
		foreach (Transform child in bezier.transform) {
			controlPoints.Add(child.transform.position);
		
			foreach (Transform child2 in child.transform) {
				if (child2.name == "ControlIn")
					controlsIn.Add (child2.transform.position);
				
				if (child2.name == "ControlOut")
					controlsOut.Add (child2.transform.position);
			}
		}

		Bezier b = bezier.GetComponent<Bezier>();
		if (b!=null)
			loop = b.loop;

		numPoints = controlPoints.Count;
		numSections = controlPoints.Count - (loop ? 0 : 1);
	}

	Vector3 GetBezierPosition(Vector3 P0, Vector3 C0, Vector3 C1, Vector3 P1, float t){
		float y = 1-t;
		return y*y*y*P0 + 3*y*y*t*C0 + 3*y*t*t*C1 + t*t*t*P1;
	}

	Vector3 BezierTangent(Vector3 P0, Vector3 C0, Vector3 C1, Vector3 P1, float t){
		float y = 1-t;
		return (-y*y*P0 + y*(y-2*t)*C0 + t*(2*y-t)*C1 + t*t*P1);
	}

	// Update is called once per frame
	void Update () {

		if (paused) return;

		time += Time.deltaTime * speed;
		
		// Wrapping keeps time within 0..numSections; with 3 points on an open path there are 2
		// sections, so time 2.3 becomes 0.3.
		if (time >= numSections){
			time -= numSections;
		}
		
		// Bezier interpolation uses 4 points: P0 and P1, and the controls C0 and C1
		// Similar in MeshOnBezier.cs
		int current = (int) Mathf.Floor(time);
		// For example, time 1.25 gives section 1 at t=0.25, heading toward point 2.
		float t = time-current;
		int next = (current + 1)%numPoints;

		Vector3 pos = GetBezierPosition(controlPoints[current],controlsOut[current],controlsIn[next],controlPoints[next],t);
				
		transform.position = pos;

		if (rotateWithBezier) {
				Vector3 tangent = BezierTangent (controlPoints [current], controlsOut [current], controlsIn [next], controlPoints [next], t);		
				Debug.Log (tangent);
				// The angle of the tangent in the XY plane becomes a rotation about z.
				float y = Mathf.Atan2 (tangent.y, tangent.x) * Mathf.Rad2Deg;
				transform.eulerAngles = new Vector3 (0, 0, y);
		}
		
	}

	public void ToStart() {
		time = 0;
	}
}
