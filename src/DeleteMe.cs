using UnityEngine;

/// <summary>
/// Removes its own GameObject when DestroyMe is called, for example by SendMessage.
/// </summary>
public class DeleteMe : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	void DestroyMe(){
		Destroy (gameObject);
	}

}
