using UnityEngine;

public class SetLights : MonoBehaviour {

	public GameObject activeLight;
	public GameObject inactiveLight;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Runs before each render of this camera, so each camera can show its own light setup.
	/// </summary>
	void OnPreRender(){
		if (activeLight != null)
			activeLight.active = true;
		if (inactiveLight != null)
			inactiveLight.active = false;

	}
}
