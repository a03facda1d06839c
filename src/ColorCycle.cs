using UnityEngine;

public class ColorCycle : MonoBehaviour {

	const float root3_2=0.866025403784439f;
	public float alpha;
	public float speed;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Sets a random red level each frame with a fixed alpha.
		renderer.material.color=new Color(Random.Range(0f,1f),0,0,alpha);
	}
}
