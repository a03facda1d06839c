/*
 * Flips isChecked when a click's ray from guiCamera hits an object with this object's name, and
 * shows matYes when checked and matNo when not.
 */
using UnityEngine;

public class Checkbox : MonoBehaviour {
	
	public Camera guiCamera;
	public bool isChecked;
	public Material matYes,matNo;
	public AudioClip click;
	void Start () {
		UpdateState();
	}
	
	public void SetState(bool s)
	{
		isChecked=s;
		UpdateState();
	}
	
	void UpdateState()
	{
		if (isChecked)
		{
			renderer.material=matYes;
		}
		if (!isChecked)
		{
			renderer.material=matNo;
		}	
	}
	
	// Update is called once per frame
	void Update () {
	    if(Input.GetButtonDown("Click"))
    	{
        	Ray ray=guiCamera.ScreenPointToRay(Input.mousePosition);
        	RaycastHit hit;
			if (Physics.Raycast(ray, out hit))
			{
				GameObject h=hit.collider.gameObject;
				if (h.name==gameObject.name)
				{
					TitleScreen.instance.PlayClick();
					isChecked=!isChecked;
				}
				// Runs on any hit, even another object's, so the material catches up with a state
				// changed from outside.
				UpdateState();
			}
		}
	}
}
