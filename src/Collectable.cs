using UnityEngine;

public class Collectable : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
	/// <summary>
	/// Hands the hit to the running game. Outside a race it only logs the hit.
	/// </summary>
	void OnTriggerEnter(Collider player){
		if(MainGame.instance!=null){
			MainGame.instance.HitCollectable(gameObject,player.gameObject);
		}else{
			Debug.Log("No MainGame found for "+gameObject.name+" hit "+player.gameObject.name);
		}
	}
}
