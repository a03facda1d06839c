using UnityEngine;

public class RollTexture : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		float speed=2.0F;
        float t=Time.time*speed;
		
        // Keeps only the fractional part so the offset stays in 0..1, e.g. t=5.3 gives r=0.3,
        // avoiding precision loss as Time.time grows.
        float r=t-Mathf.Floor(t);
        renderer.material.mainTextureOffset=new Vector2(0,-r);
	}
}
