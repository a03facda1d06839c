using UnityEngine;

public class LoopAnimation : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// Needs an Animation component on this object, or this throws.
		animation.wrapMode = WrapMode.Loop;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
