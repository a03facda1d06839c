/*
 * Stores vertical and horizontal axis values together with a time value.
 */
using UnityEngine;

class Inputs {

	public float vAxis;
	public float hAxis;
	
	public float lastTime;
	
}
