/*
 * Runs the race-selection screen. Start labels the buttons, shows only the chosen character
 * models, highlights the first button and pushes the left GUI to the screen edge. Update moves the
 * highlight with the vertical axis, swings the buttons in one after another, and turns clicks or a
 * Fire2 release into a choice. A choice is sent by RPC to every peer, and LoadLevel on each sets
 * the cup and its map list before loading the main game. selectedButton and lastSelected must stay
 * in step so the old border is reset before the new one lights.
 */
using UnityEngine;

public class ChooseRace : MonoBehaviour
{
	int[] animals = new int[]{Globals.GIRAFFE,Globals.HIPPO, Globals.RHINO, Globals.ZEBRA, Globals.LION, Globals.ELEPHANT};
	string[] buttonNames = new string[]{"Roads","World tour", "Magical", "Rally"};
	Color highlightColor = Color.yellow;
	int NumberOfButtons = 4;
	string PREVIOUS_SCREEN = "ChooseCharacter";
	 
	float startTime;
	public AudioClip click;
	public GameObject[] buttons;
	public GameObject LeftGUI;
	public Camera GUICamera;
	public GameObject shadow2;
	public GameObject[] characters;

	Color originalColor;
	float lastVertical;
	int selectedButton;
	int lastSelected = 0;
	float lastChangeTime;
	
	// Use this for initialization
	void Start ()
	{
		Globals.ResetOrientation ();
		startTime = Time.time;

		Globals.LoadLanguage ();

		for(int i=0;i<buttons.Length;i++){
			Debug.Log("button "+i);
			// Each button needs a name entry at the same index in buttonNames and a child called
			// Text that holds a TextMesh.
			Globals.GetChild(buttons[i],"Text").GetComponent<TextMesh>().text = Globals.T(buttonNames[i]);
		}
		
		int yourAnimal=MainGame.YOUR_CAR;
		int yourAnimal2=MainGame.YOUR_CAR2;
		Debug.Log("yourAnimal="+yourAnimal);
		// Only the slots YOUR_CAR and YOUR_CAR2 stay visible, so with YOUR_CAR2 at -1 just one
		// character shows; the loop expects characters to hold six entries.
		for(int i=0;i<6;i++){
			if(i!=yourAnimal && i!=yourAnimal2){
				characters[i].SetActiveRecursively(false);
			}else{
				characters[i].SetActiveRecursively(true);
				Vector3 pos=characters[i].transform.localPosition;
				pos.y=-0.73f;
				// The second character is mirrored across x and then turned 180 degrees about its
				// up axis.
				if(i==yourAnimal2){
					pos.x=-pos.x;
				}
				characters[i].transform.localPosition=pos;
				
				if(i==yourAnimal2){
					characters[i].transform.RotateAroundLocal(Vector3.up,Mathf.PI);
				}
			}
		}
		// The colour is read before any highlight is applied so SelectButton can restore it later;
		// selectedButton starts at 0 here.
		originalColor=Globals.GetChild(buttons[0],"Border").renderer.material.color;
		Globals.GetChild(buttons[selectedButton],"Border").renderer.material.color=highlightColor;
		// With no second player, the second shadow is hidden.
		if(yourAnimal2==-1){
			shadow2.active=false;
		}
		Globals.initServer ();
		AlignGUI (GUICamera, LeftGUI, null);
	}
	
	/// <summary>
	/// Puts LeftGUI at the camera's left edge and RightGUI at its right edge, since half the
	/// orthographic width is orthographicSize times the viewport aspect; y and z are kept. A size
	/// of 5 on a 1600 by 900 viewport gives x = -5*1600/900, about -8.89.
	/// </summary>
	public static void AlignGUI (Camera cam1, GameObject LeftGUI, GameObject RightGUI)
	{
		Vector3 posLeft = LeftGUI.transform.localPosition;
		
		Vector3 posRight = Vector3.zero;
		if (RightGUI != null) {
			posRight = RightGUI.transform.localPosition;
		}
		
		float wid = Screen.width;
		float hgt = Screen.height;
		if (cam1 != null) {
			wid = Screen.width * cam1.rect.width;
			hgt = Screen.height * cam1.rect.height;
		} else {
			Debug.Log ("CAM1=" + cam1);
		}
		
		float h = cam1.orthographicSize;
		if (LeftGUI != null) {
			LeftGUI.transform.localPosition = new Vector3 (-h * wid / hgt, posLeft.y, posLeft.z);
		}
		if (RightGUI != null) {
			RightGUI.transform.localPosition = new Vector3 (h * wid / hgt, posRight.y, posRight.z);
		}
	}
	/// <summary>
	/// Restores the previous border first, then lights the new one and plays the click.
	/// </summary>
	void SelectButton(int N){
		selectedButton=N;
		Globals.GetChild(buttons[lastSelected],"Border").renderer.material.color=originalColor;
		Globals.GetChild(buttons[selectedButton],"Border").renderer.material.color=highlightColor;
		lastSelected=selectedButton;
		audio.PlayOneShot(click);
	}
	void Up(){
		// Adding NumberOfButtons before the modulo keeps the result non-negative, so from 0 it
		// wraps to 3.
		selectedButton=(selectedButton+NumberOfButtons-1)%NumberOfButtons;
		SelectButton(selectedButton);
		lastChangeTime=Time.time;
	}
	void Down(){
		selectedButton=(selectedButton+1)%NumberOfButtons;
		SelectButton(selectedButton);
		lastChangeTime=Time.time;
	}
	void Update ()
	{
		float Vertical = Input.GetAxis ("Vertical");
		// A stick easing back toward centre clears the timer, so the next push past the threshold
		// moves at once instead of waiting 0.3 seconds.
		if (Vertical > 0 && Vertical < lastVertical) {
			lastChangeTime = 0;
		}
		if (Vertical < 0 && Vertical > lastVertical) {
			lastChangeTime = 0;
		}
		// A held stick repeats a move at most every 0.3 seconds, and only while the axis is still
		// rising past 0.1 in that direction.
		if (Time.time - lastChangeTime > 0.3f) {
			float FLICK = 0.1f;
			if (Vertical > FLICK && Vertical > lastVertical) {
				Up ();
			} else {
				if (Vertical < -FLICK && Vertical < lastVertical) {
					Down ();
				}
			}
		}
		float delay = 0.3f;
		float SPEED = 60;
		for(int i=0;i<buttons.Length;i++){
			// Each button starts its swing 0.3 seconds after the one before and turns 60 degrees a
			// second, clamped between -90 and 0. Button 2 stays at -90 until 0.6 seconds and lies
			// flat from 2.1 seconds.
			float angle=(Time.time-delay*i-startTime)*SPEED;
			float angleY = -Mathf.Max (0, Mathf.Min (90, 90 - angle));
			buttons[i].transform.eulerAngles=new Vector3(0,angleY,0);
		}
		if (Input.GetKeyDown (KeyCode.Escape) || Input.GetButtonDown ("Back")) {
			Application.LoadLevel(PREVIOUS_SCREEN);
		}

		if(Input.GetButtonDown ("Click")){
			Ray ray=Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if(Physics.Raycast(ray,out hit)){
				GameObject go=hit.collider.gameObject;
				string parentName=string.Empty;
				if(go.transform.parent!=null){
					parentName=go.transform.parent.gameObject.name;
				}

				// A press only moves the highlight; the race is picked on release, in
				// SelectedButton.
				if(parentName=="Button1"||parentName=="Button2"||parentName=="Button3"||parentName=="Button4"||parentName=="Button5"){
					for(int i=0;i<buttons.Length;i++){
						if(buttons[i].name==parentName){
							SelectButton(i);
						}
					}
				}
			}
			// The back button lies in the GUI camera's view, so it needs its own ray.
			Ray ray2=GUICamera.ScreenPointToRay(Input.mousePosition);
			if(Physics.Raycast(ray2,out hit)){
				GameObject go=hit.collider.gameObject;
				if(go.name=="backButton"){
					audio.PlayOneShot(click);
					go.GetComponent<CustomButton>().ClickDown();
				}
			}
		}
		if(Input.GetButtonUp ("Click")){
			Ray ray=Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if(Physics.Raycast(ray,out hit)){
				GameObject go=hit.collider.gameObject;
				string parentName=string.Empty;
				if(go.transform.parent!=null){
					parentName=go.transform.parent.gameObject.name;
				}
				SelectedButton(parentName);
			}			
			Ray ray2=GUICamera.ScreenPointToRay(Input.mousePosition);
			if(Physics.Raycast(ray2,out hit)){
				GameObject go=hit.collider.gameObject;
				if(go.name=="backButton"){
				go.GetComponent<CustomButton>().ClickUp();
				// Returning skips the rest of this frame once the previous screen is loading.
				Application.LoadLevel(PREVIOUS_SCREEN);
				return;
				}
			}
			
		}
		if(Input.GetButtonDown("Fire2")){
			audio.PlayOneShot(click);
		}
		if(Input.GetButtonUp("Fire2")){
			// Fire2 picks whatever button is highlighted.
			SelectedButton(buttons[selectedButton].name); 
		}
		lastVertical = Vertical;
		
		
	}
	/// <summary>
	/// Maps a button name to a cup number from 1 to 5; any other name does nothing.
	/// </summary>
	void SelectedButton(string goName){
		if(goName=="Button1"){
			networkView.RPC ("LoadLevel", RPCMode.All,"MainGame", 1);
		}
		if(goName=="Button2"){
			networkView.RPC ("LoadLevel", RPCMode.All,"MainGame", 2);
		}
		if(goName=="Button3"){
			networkView.RPC ("LoadLevel", RPCMode.All,"MainGame", 3);
		}
		if(goName=="Button4"){
			networkView.RPC ("LoadLevel", RPCMode.All,"MainGame", 4);
		}
		if(goName=="Button5"){
			networkView.RPC ("LoadLevel", RPCMode.All,"MainGame", 5);
		}
	}
	/// <summary>
	/// Runs on every peer through the RPC. The host re-registers its room with a new comment, so
	/// host listings show the game has begun. Cup 1 gets a list of sixteen maps, cups 2 to 5 three
	/// each.
	/// </summary>
	[RPC]
	public void LoadLevel (string levelname, int cup)
	{
		if (Network.isServer) {
			MasterServer.RegisterHost (ConnectLAN.GAME_NAME, ConnectLAN.roomName, "Game has begun");
		}
		Globals.cup = cup;
		if(cup==1){
			Globals.mapSet=new int[]{18,17,13,12,9,11,10,9,6,8,5,4,3,0,1,2};
		}
		if(cup==2){
			Globals.mapSet=new int[]{7,9,13};
		}
		if(cup==3){
			Globals.mapSet=new int[]{6,8,10};
		}
		if(cup==4){
			Globals.mapSet=new int[]{15,11,17};
		}
		if(cup==5){
			Globals.mapSet=new int[]{12,14,18};
		}
		GetComponent<StartMusic> ().StopMusic ();
		Application.LoadLevel (levelname);
	}
	

}
