using UnityEngine;

/// <summary>
/// Button that finds its own clicks by raycasting from guiCamera and matching names.
/// </summary>
public class CustomButton1 : MonoBehaviour {
	
	float scale;
	public Camera guiCamera;
	bool scoresWindowOpen = true;
	// Use this for initialization
	void Start () {
		scale = transform.localScale.x;
	}

	public void ClickDown(){
		Debug.Log("CLICK DOWN");
		transform.localScale=Vector3.one*scale*0.93f;
	}
	public void ClickUp(){
		transform.localScale=Vector3.one*scale;
	}
	// Update is called once per frame
	void Update () {
		if (Input.GetButtonDown ("Click")) {
			
			Ray ray = guiCamera.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit)) {
			
				GameObject go=hit.collider.gameObject;
				Debug.Log(go.name+" == "+name);
				// Matched by name, so any other object with the same name also triggers this
				// button.
				if(go.name==name){
					ClickDown();
				}
			}
		}
		if(Input.GetButtonUp ("Click")){
				// A release anywhere restores the size, also one off the button.
				ClickUp();
				Ray ray = guiCamera.ScreenPointToRay (Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast (ray, out hit)) {
					
					GameObject go=hit.collider.gameObject;
					if(go.name==name){
						ClickUp();
					}
				}
		}
	}
}
