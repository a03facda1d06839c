using UnityEngine;
using System.Collections.Generic;

public class Bezier : MonoBehaviour {
	
	//VARIABLES
	
	public float sizeOfControls = 0.2f;		//the x/y size of the gui point controls for the path
	public int steps = 20;				//the number of intermediate points to draw for each definition point
	public bool showDivisions = false;	//show the tangent points in the scene
	public bool loop = false;			//connects the last point in the path to the first point when drawing the beziers
	public bool reverse = false;
	public bool hide=true;
	public Color guiColor = Color.green;
	public Color pathColor = Color.cyan;
	
	void Start () {
	}
	
	// Update is called once per frame
	bool hasHidden;
	void Update () {
		// Hides the definition points once, on the first frame, so the markers are seen only in
		// the editor while GetPointList still reads their positions.
		if (hide && !hasHidden) {
			Debug.Log("HIDE!");
			foreach (Transform child in transform)
			{
				child.gameObject.SetActiveRecursively(false);
			}
			hasHidden=true;
		}
	}
	
	//The following two functions (DrawBezier and BezierTangent) depend on 4 points:
	//the start and end points as well as their respective control handles
	//simple enough? :)
			
	Vector3 DrawBezier (Vector3 P0, Vector3 C0, Vector3 C1, Vector3 P1, float t) {
		float tm1 = 1 - t;
		// Cubic Bezier in Bernstein form; t=0 gives P0, t=1 gives P1, and t=0.5 weights the four
		// points 1/8, 3/8, 3/8, 1/8.
		return tm1*tm1*tm1 * P0 + 3 * tm1*tm1 * t * C0 + 3 * tm1 * t*t * C1 + t*t*t * P1;
	}
	
	Vector3 BezierTangent (Vector3 P0, Vector3 C0, Vector3 C1, Vector3 P1, float t) {
		float tm1 = 1 - t;
		// Derivative of the cubic divided by three; only the direction is used, since callers
		// normalize the result.
		return -tm1*tm1 * P0 + (tm1 * (tm1 - 2 * t)) * C0 + (t * (2 * tm1 - t)) * C1 + t*t * P1;
	}
	
	
	//CREATE THE POINTS FOR THE BEZIER PATH
	
	public List<Vector3> GetPointList(int steps) {
		//declare lists to fill them up with <3/4>
		List<Vector3> pointList = new List<Vector3>();
		List<Vector3> defPoints = new List<Vector3>();
		List<Vector3> controlsIn = new List<Vector3>();
		List<Vector3> controlsOut = new List<Vector3>();
		
		//build a list of the start and end points
		foreach (Transform child in transform) {
			// Each child is one definition point, in hierarchy order; its own children named
			// ControlIn and ControlOut give the handles, so controls stay matched by index only if
			// every point has exactly one of each.
			defPoints.Add(child.transform.position);
			foreach (Transform keys in child.transform) {
				if (keys.name == "ControlIn")
					controlsIn.Add(keys.transform.position);
				if (keys.name == "ControlOut")
					controlsOut.Add(keys.transform.position);
			}
		}
				
		//if the amount of points is the same for all three lists we can start drawing pathColor lines between the points
		if (controlsIn.Count >= defPoints.Count && controlsOut.Count >= defPoints.Count) {
			// Without loop the last point starts no segment; with loop the modulo below wraps the
			// last point back to the first.
			for (int i = 0; i < defPoints.Count - (loop ? 0 : 1); i++) {
				int next = (i+1) % defPoints.Count;
				float d = 1.0f/steps;
				// steps of zero gives an infinite d and negative steps a negative d; either fails
				// this test and adds no points.
				if (d > 0.00001f) {
					// Since d*0 is zero this stops before j reaches 1, so each segment leaves out
					// its end point, which the next segment adds as its start; float accumulation
					// can still add one extra sample near 1.
					for (float j = 0; j < 1 + d*0; j += d) {
						Vector3 segment = DrawBezier(defPoints[i], controlsOut[i], controlsIn[next], defPoints[next], j);
						pointList.Add(segment);
					}
				}	
			}
		}
		//and return our list
		return pointList;
	}
	
	//DRAW THE GUIzmos

	void OnDrawGizmos () {
		
		//declare lists again
		List<Vector3> defPoints = new List<Vector3>();
		List<Vector3> controlsIn = new List<Vector3>();
		List<Vector3> controlsOut = new List<Vector3>();
		
		//get the beginning and end points and the tangent points
		foreach (Transform child in transform) {
			defPoints.Add(child.transform.position);
			foreach (Transform keys in child.transform) {
				if (keys.name == "ControlIn")
					controlsIn.Add(keys.transform.position);
				if (keys.name == "ControlOut")
					controlsOut.Add(keys.transform.position);
			}
		}
		
		//draw the starting and end points and their tangent points
		Gizmos.color = guiColor;
		// Unlike GetPointList this loop runs before the count check, so a point missing a
		// ControlIn or ControlOut child throws here.
		for (int i = 0; i < defPoints.Count; i++) {
			Gizmos.DrawLine(defPoints[i], controlsIn[i]);
			Gizmos.DrawLine(defPoints[i], controlsOut[i]);
		}		
				
		//if the amount of points is the same for all three lists we can start drawing pathColor lines between the points
		Gizmos.color = pathColor;
		if (controlsIn.Count >= defPoints.Count && controlsOut.Count >= defPoints.Count) {
			//start at the first definition point
			for (int i = 0; i < defPoints.Count - (loop ? 0 : 1); i++) {
				//optimized loop that jumps to 0 if we reach the end of the list with (examples assume a count of 8)
				//i+1 = 1	2	3	4	5	6	7	8	9	-> 0
				//i = 0	  0   1   2   3	  4	  5   6   7   8	=> 0 if it's bigger than 7
				int next = (i+1) % defPoints.Count;
				
				//create a bunch of points along till we reach the end point of that path segment
				//on each step we draw a line from the last position to the new one
				Vector3 lastPoint = new Vector3(0,0,0);
				float d = 1.0f/steps;
				// Skips drawing for more than 100 steps, as well as for zero or negative steps.
				if (d > 0.01f) {
					// Runs to 1 + d so the last sample reaches the segment end; the first sample
					// only seeds lastPoint, which is why lines start at j > 0.
					for (float j = 0; j < 1 + d; j += d) {
						Vector3 thisPoint = lastPoint;
						lastPoint = DrawBezier(defPoints[i], controlsOut[i], controlsIn[next], defPoints[next], j);
						if (j > 0.0f) {
							Gizmos.DrawLine(thisPoint, lastPoint);
							if (showDivisions) {
								Vector3 tangentPoint = BezierTangent(defPoints[i], controlsOut[i], controlsIn[next], defPoints[next], j);
								// The cross with the world forward axis gives a line across the
								// path in the XY plane; a tangent parallel to forward gives a zero
								// vector and draws nothing.
								Vector3 perpendicularLine = Vector3.Cross(tangentPoint, Vector3.forward).normalized;
								Gizmos.DrawLine(lastPoint + perpendicularLine * sizeOfControls, lastPoint + -perpendicularLine * sizeOfControls);
							}
						}
					}
				}	
			}
		}
	}
}
