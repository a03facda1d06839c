/*
 * Runs the settings overlay. It copies the checkbox state into MainGame.USE_ACCELEROMETER every
 * frame, so the change takes effect at once, and it closes on Escape or on releasing a click over
 * OK.
 */
using UnityEngine;

public class Settings : MonoBehaviour {

	public GameObject SettingsLevel;
	public GameObject checkbox;
	public Camera guiCamera;

	public AudioClip ping;

	// Use this for initialization
	void Start () {
		checkbox.GetComponent<Checkbox>().SetState(MainGame.USE_ACCELEROMETER);
	}

	/// <summary>
	/// Closing plays a sound, sets Globals.screenEnabled back to true and destroys the overlay's
	/// root object.
	/// </summary>
	void CloseMe() {
		TitleScreen.instance.PlaySound(ping);
		Globals.screenEnabled = true;
		Destroy (SettingsLevel);
	}

	// Update is called once per frame
	void Update () {
		MainGame.USE_ACCELEROMETER = checkbox.GetComponent<Checkbox>().isChecked;
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			CloseMe ();
		}
		
		if (Input.GetButtonUp ("Click"))
		{
			Ray ray = guiCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			if (Physics.Raycast (ray, out hit)) {
				GameObject objHit = hit.collider.gameObject;
				string objName = objHit.name;
			
				if (objName == "OK"){
					CloseMe ();
				}
			}
		}
	}
}
