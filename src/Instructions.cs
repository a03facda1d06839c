using UnityEngine;

public class Instructions : MonoBehaviour {
	
	public GameObject InstructionLevel;
	public Camera guiCamera;
	public AudioClip ping;
	
	public TextMesh player1;
	public TextMesh player2;
	
	// Use this for initialization
	void Start () {
		// Must load before T is used; LoadLanguage runs only once per session.
		Globals.LoadLanguage();
		
		player1.text = Globals.T("Player") + " 1";
		player2.text = Globals.T("Player") + " 2";
	}
	
	//close the instructions level
	
	void CloseMe()
	{
		TitleScreen.instance.PlaySound(ping);
		
		// Re-enables the screen behind before this overlay is destroyed.
		Globals.screenEnabled = true;
		Destroy(InstructionLevel);
	}
	
	// Update is called once per frame
	void Update () {
		// if the user pressed escape
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			CloseMe();
		}
		
		// if the user released the screen, or clicked
		if (Input.GetButtonUp("Click"))
		{
			//convert the mouse position to a ray
			Ray ray = guiCamera.ScreenPointToRay(Input.mousePosition);
			 
			RaycastHit hit;
			//they just shoot them rays
			if (Physics.Raycast(ray, out hit))
			{
				// Only the collider's own object name is compared, so OK's collider must sit on
				// the object named "OK".
				GameObject gObj = hit.collider.gameObject;
				
				// if the user hit the OK button
				if (gObj.name == "OK")
				{
					CloseMe();
				}
			}
		}
	}
}
