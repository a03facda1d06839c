using UnityEngine;

public class ShiftTexture : MonoBehaviour {

	public Vector2 direction = new Vector2(0,-1);
	public float speed = 2;

	// Use this for initialization
	void Start () {




	}
	
	// Update is called once per frame
	void Update () {
		float offset = Time.time * speed;
	    // Keeps the offset in [0,1) so it doesn't grow large enough to lose float precision.
	    offset = offset - Mathf.Floor(offset);
		renderer.material.mainTextureOffset = direction * offset;
	}
}
