using UnityEngine;

public class Rocket : MonoBehaviour {

	float createdTime;

	// Use this for initialization
	void Start () {
		createdTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		// Explodes three seconds after creation.
		if (Time.time - createdTime > 3)
			MainGame.instance.Explode(gameObject);
	}
}
