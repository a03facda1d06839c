/*
 * Shows the final standings. Start places each listed car on its podium spot, positions flags,
 * names and score texts in rows, and sets the driver animations; Update then runs a camera
 * sequence and handles GUI clicks. The camera first backs away, then pauses while the scores
 * window is raised into view, then swings between two pivot animations every four seconds. Escape,
 * Back, Start, or releasing a click on backButton returns to race selection, and Close Button
 * lowers the scores window again.
 */
using UnityEngine;

public class Podium : MonoBehaviour {

	public GameObject cameraPivot;
	public Camera myCamera;
	public GameObject[] cars;

	public Camera guiCamera;
	public GameObject leftGUI;

	public AudioClip clickSound;
	public GameObject scoresWindow;
	public GameObject[] scoreInfo;

	/// <summary>
	/// Entries 0 to 2 are first to third place on one podium; entries 3 to 5 repeat that layout
	/// shifted by offsetP2 along x for fourth to sixth place.
	/// </summary>
	Vector3[] PodiumPos = new Vector3[]{new Vector3(0,1,3), new Vector3(2.7f,0,3), new Vector3(-2.7f,0,3),new Vector3(offsetP2,1,3), new Vector3(2.7f + offsetP2,0,3), new Vector3(-2.7f + offsetP2,0,3)};
	const float offsetP2 = 10.6896f;

	enum MODE
	{	PAN_BACK = 0,
		PAUSE = 1,
		PAN_RIGHT = 2,
		PAN_LEFT = 3
	};

	MODE mode;
	float startTime;
	float lengthOfMode;

	string T(string n){
		return Globals.T(n);
	}

	// Use this for initialization
	void Start () {

		// The window starts hidden 100 units below and is raised by the same amount once the
		// camera has backed away.
		scoresWindow.transform.Translate(0,-100,0);

		Globals.LoadLanguage ();
		// The placeholder at index 0 lets ranks[i+1] label place i.
		string[] ranks = {"0th", T("1st"), T("2nd"), T("3rd"), T("4th"), T("5th"), T("6th")};

		for (int i = 0; i < 6; ++i) {
			int carNum = Globals.scoreOrder[i].carNumber;
			
			// Set Country Flag; an empty slot (negative car number) has none
			if (carNum >= 0){
				// Rows step down by 2 per place, e.g. place index 2 sits at y=9.
				GameObject.Find("icon" + carNum).transform.localPosition = new Vector3(-7.7f,13-2*i,0);
				GameObject.Find("icon" + carNum).transform.localScale = Vector3.one * 1.8f;
			}
			
			// Set Name on Score
			GameObject.Find("PlayerInfo" + (i+1)).transform.localPosition = new Vector3(-6,13-2*i,5);

			if (carNum >= 0){			
				cars[carNum].active = true;
				cars[carNum].transform.position = PodiumPos[i];
				scoreInfo[i].GetComponent<TextMesh>().text = ranks[i+1] + " ...... " + Globals.scoreOrder[i].score;
				

				// Drivers in fourth to sixth place hold the driving pose frozen at its midpoint,
				// and Update then moves that frame.
				if (i >= 3){
					Globals.GetChild(cars[carNum],"driver").animation.Play ("driving");
				
					Globals.GetChild(cars[carNum],"driver").animation["driving"].normalizedTime = 0.5f;
					Globals.GetChild(cars[carNum],"driver").animation["driving"].speed = 0; 
				} else {
					Globals.GetChild(cars[carNum],"driver").animation["cheering2"].speed = 1.25f;
				}	
			}
		}

		MainGame.AlignGUI (guiCamera, leftGUI, null, 10);
	}
	
	// Update is called once per frame
	void Update () {
	
		for (int i = 3; i < 6; ++i) {
			int carNum = Globals.scoreOrder[i].carNumber;
			if (carNum >= 0){
				// Rocks the frozen pose between 0.4 and 0.6 of the clip, with a per-place phase so
				// the three drivers move differently.
				Globals.GetChild(cars[carNum],"driver").animation["driving"].normalizedTime = 0.5f + Mathf.Sin(Time.time*5 + i*2.1f)*0.1f;
			}
		}

		if (mode == MODE.PAN_BACK) {
			// Backs away one unit per second until the local z reaches -7.
			if (camera.transform.localPosition.z > -7) {
				camera.transform.Translate(Time.deltaTime * Vector3.back);
			} else {
				mode = MODE.PAUSE;
				lengthOfMode = 3;
				startTime = Time.time;
				scoresWindow.transform.Translate(0,100,0);
			}
		}

		// Leaving PAUSE after 3 s, or PAN_LEFT after 4 s, plays the left animation; PAN_RIGHT then
		// plays the right one, so the two alternate.
		if (mode == MODE.PAUSE || mode == MODE.PAN_LEFT) {			
			if (Time.time - startTime > lengthOfMode){
				cameraPivot.animation.Play("PodiumCameraLeft");
				mode = MODE.PAN_RIGHT;
				lengthOfMode = 4;
				startTime = Time.time;
			}	
		}

		if (mode == MODE.PAN_RIGHT) {			
			if (Time.time - startTime > lengthOfMode){
				cameraPivot.animation.Play("PodiumCameraRight");
				mode = MODE.PAN_LEFT;
				lengthOfMode = 4;
				startTime = Time.time;
			}	
		}

		// BACK
		if (Input.GetKeyUp (KeyCode.Escape) || 
		    Input.GetButtonDown ("Back") || 
		    Input.GetButtonDown("Start"))
			Application.LoadLevel("ChooseRace");

		// GUI!

		if (Input.GetButtonDown ("Click")) {
			Ray ray = guiCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			// The click sound plays on press, while the button's action waits for the release
			// handled below.
			if (Physics.Raycast (ray, out hit)) {
				GameObject objHit = hit.collider.gameObject;
				string objName = objHit.name;
			
				if (objName == "backButton" || objName == "Close Button")
					audio.PlayOneShot(clickSound);
			}

		}

		if (Input.GetButtonUp ("Click")) {
			Ray ray = guiCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			if (Physics.Raycast (ray, out hit)) {
				GameObject objHit = hit.collider.gameObject;
				string objName = objHit.name;
				if (objName == "backButton")
					Application.LoadLevel("ChooseRace");
				
				if (objName == "Close Button")
					scoresWindow.transform.Translate(0,-100,0);
			}
		}
	}
}
