using UnityEngine;

/// <summary>
/// Like CustomButton1, but the hit collider is a child of the button, so its parent's name is
/// matched.
/// </summary>
public class CustomButton2 : MonoBehaviour {
	
	float scale;
	public Camera guiCamera;
	// Use this for initialization
	void Start () {
		scale = transform.localScale.x;
	}
	
	public void ClickDown(){
		Debug.Log("CLICK DOWN");
		// Shrinks less than the other buttons do, to 97 percent.
		transform.localScale=Vector3.one*scale*0.97f;
	}
	public void ClickUp(){
		transform.localScale=Vector3.one*scale;
	}
	// Update is called once per frame
	void Update () {
		if (Input.GetButtonDown ("Click")) {
			
			Ray ray = guiCamera.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			// A collider with no parent is not part of a button.
			if (Physics.Raycast (ray, out hit) && hit.collider.transform.parent!=null) {
				
				GameObject go=hit.collider.gameObject.transform.parent.gameObject;
				Debug.Log(go.name+" == "+name);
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
			if (Physics.Raycast (ray, out hit) && hit.collider.transform.parent!=null) {
				
				GameObject go=hit.collider.gameObject.transform.parent.gameObject;
				if(go.name==name){
					ClickUp();
				}
			}
		}
	}
}
