using UnityEngine;

/// <summary>
/// Shrinks an object while pressed and restores its size when released.
/// </summary>
public class CustomButton : MonoBehaviour {

	float scale;
	// Use this for initialization
	void Start () {
		// Assumes uniform scale: only x is stored and then applied to all axes.
		scale = transform.localScale.x;
	}
	
	public void ClickDown(){
		Debug.Log("CLICK DOWN");
		transform.localScale=Vector3.one*0.93f*scale;
	}
	public void ClickUp(){
		transform.localScale=Vector3.one*scale;
	}
	// Update is called once per frame
	void Update () {
	}
}
