/*
 * Runs a character-select screen where one or two players on this device pick from six animals on
 * turntables. Update turns axis, button and mouse input into Left/Right steps, which skip locked
 * slots and call SetMark, whose Mark RPC moves the player's marker and records playerToAnimal on
 * every peer. FixedUpdate turns origin and origin2 one degree per tick toward the angle of the
 * current slot. Selecting asks the host through RequestCharacter; the host grants each animal to
 * the first asker and broadcasts CharacterAccepted. When grants reach Globals.numberOfPlayers, it
 * broadcasts LoadLevel.
 */
using UnityEngine;

public class ChooseCharacter : MonoBehaviour {
	
	private int numberOfCharacters=6;
	int currentCharacter;
	int lastCharacter;
	private float toAngle;
	private float angle;
	int currentCharacter2=1;
	int lastCharacter2=1;
	private float toAngle2;
	private float angle2;
	public GameObject turntable;
	public GameObject[] characters;
	public GameObject[] PP;
	/// <summary>
	/// Maps a slot index 0..5 to a Globals animal id. The slot index drives angles, locked, bubbles
	/// and characters, while the animal id is what goes over the network and into playerToAnimal.
	/// </summary>
	int[] animals={Globals.GIRAFFE,Globals.HIPPO,Globals.RHINO,Globals.ZEBRA,Globals.LION,Globals.ELEPHANT};
	int toSpeed=1;
	/// <summary>
	/// Indexed by slot, not by animal id; a true entry is skipped by the Left/Right searches.
	/// </summary>
	bool[] locked=new bool[6];
	float activePoint=0.05f;
	public GameObject AnimalSounds;
	public AudioClip[] squarks;
	public AudioClip click;
	public GameObject titleText;
	public GameObject origin;
	public GameObject origin2;
	public Camera guiCamera;
	public Camera guiCamera2;
	public Camera cam1;
	public Camera cam2;
	string PREVIOUS_SCREEN="TitleScreen";
	public Camera fontTextCam1;
	public Camera fontTextCam2;
	public GameObject[] bubbles;
	public GameObject LeftGUI;
	
	
	
	void SetCameras()
	{
		MainGame.SPLITSCREEN split=MainGame.splitScreen;
		// Both modes put player two's camera in the top half and player one's in the bottom half.
		if (split==MainGame.SPLITSCREEN.ABOVE_BELOW || split==MainGame.SPLITSCREEN.OPPOSITE)
		{
			cam2.rect=new Rect(0,0.5f,1,0.5f);
			cam1.rect=new Rect(0,0,1,0.5f);
		}
		else if (split==MainGame.SPLITSCREEN.SIDE_BY_SIDE)
		{
			cam1.rect=new Rect(0,0,0.5f,1);
			cam2.rect=new Rect(0.5f,0,0.5f,1);
		}
		
		if (split!=MainGame.SPLITSCREEN.NONE)
		{
			origin2.SetActiveRecursively(true);
			guiCamera2.gameObject.active=true;
			guiCamera.rect=cam1.rect;
			if (cam2!=null) guiCamera2.rect=cam2.rect;
			fontTextCam2.camera.gameObject.active=true;
			fontTextCam1.camera.rect=cam1.rect;
			fontTextCam2.camera.rect=cam2.rect;	
		}
		// RotateAroundLocal takes radians, so -PI is a half turn of player two's views. flip=-1
		// tells Update to mirror clicks that land in player two's box.
		if (split==MainGame.SPLITSCREEN.OPPOSITE)
		{
			fontTextCam2.transform.RotateAroundLocal(fontTextCam2.transform.forward,-Mathf.PI);
			guiCamera2.transform.RotateAroundLocal(guiCamera2.transform.forward,-Mathf.PI);
			cam2.transform.RotateAroundLocal(Vector3.forward,-Mathf.PI);	
			flip=-1;
		}
		MainGame.AlignGUI(guiCamera, LeftGUI, null, guiCamera.orthographicSize);
	}
	
	
	// Use this for initialization
	void Start () {
		SetCameras();
		Globals.ResetOrientation();
		Globals.LoadLanguage();
		titleText.GetComponent<TextMesh>().text=Globals.T("Choose your driver");
		Globals.initServer();
		
		
		// -1 marks "not found". Without multiplayer, the slot whose animal matches the player's
		// earlier animal is used.
		currentCharacter=-1; currentCharacter2=-1;
		if (Globals.multiplayer)
		{
			currentCharacter=Globals.playerNumber;
			currentCharacter2=Globals.playerNumber2;
		}
		else
		{
			for (int i=0; i<animals.Length; i++)
			{
				if (animals[i]==Globals.playerToAnimal[Globals.playerNumber]) currentCharacter=i;
				if (Globals.playerNumber2>=0)
					if (animals[i]==Globals.playerToAnimal[Globals.playerNumber2]) currentCharacter2=i;
			}
		}
		// Integer Random.Range excludes its maximum, so this gives a slot 0..5.
		if (currentCharacter==-1) currentCharacter=Random.Range(0,6);
		// Adding 1..5 mod 6 never lands on player one's slot; slot 4 plus 3 gives 7%6=1.
		if (currentCharacter2==-1 && Globals.playersOnDevice>1) currentCharacter2=(currentCharacter+Random.Range(1,6))%6;
		
		// Each character is frozen halfway through "driving" at speed 0 until cheered, and its
		// bubble stays hidden until an accept.
		for (int i=0; i<characters.Length; i++)
		{
			Globals.animalToPlayer[i]=-1;
			characters[i].animation.Play("driving", PlayMode.StopAll);
			characters[i].animation["driving"].normalizedTime=0.5f;
			characters[i].animation["driving"].wrapMode=WrapMode.Once;
			characters[i].animation["driving"].speed=0;
			
			
			Globals.GetChild(characters[i],"Bubble").active=true;
			
			Debug.Log(""+bubbles[i]);
			bubbles[i].active=false;
	
		}
		SetQuickAngles();
		// lastCharacter still holds its default 0 here, so slot 0 is put in the waiting pose
		// unless another player holds it.
		SetMark(Globals.playerNumber, currentCharacter, lastCharacter);
		if (Globals.playersOnDevice==2) SetMark(Globals.playerNumber2, currentCharacter2, lastCharacter2);

	}
	
	void SetQuickAngles()
	{
		// Integer math: slot 3 gives 360*3/6=180. The Y angle is negated so the chosen slot turns
		// to face the camera.
		angle=360*currentCharacter/numberOfCharacters;
		angle2=360*currentCharacter2/numberOfCharacters;
		origin.transform.eulerAngles=new Vector3(0,-angle,0);
		origin2.transform.eulerAngles=new Vector3(0,-angle2,0);	
	}
	
	
	// Update is called once per frame
	float lastChangeTime;
	float lastChangeTime2;
	float flip=1;
	float lastHorizontal=0;
	float lastHorizontal2=0;
    bool lockPlayer;
    bool lockPlayer2;
	 
	int lockedPlayers;
	
	void Update () {
		
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Back"))
		{
			Application.LoadLevel(PREVIOUS_SCREEN);
		}
		  
		Rect box1=ViewRect(cam1);
			
		Rect box2=ViewRect(cam2); 
		      
		float horizontal=Input.GetAxis("Horizontal");
		float horizontal2=Input.GetAxis("Horizontal2");
		
		// Easing back toward zero clears lastChangeTime, lifting the 0.3 s delay so the next push
		// steps at once.
		if (horizontal >0 && horizontal <lastHorizontal) lastChangeTime=0;
		if (horizontal <0 && horizontal >lastHorizontal) lastChangeTime=0;
		
		if (Time.time-lastChangeTime>0.3f)
		{
			const float h=0.1f;
			// A step needs the axis past 0.1 and still rising, so holding it steady at 1 does not
			// repeat.
			if (horizontal >h && horizontal >lastHorizontal) Right();
			else if (horizontal < -h && horizontal<lastHorizontal) Left();	
		}
		 
		if (Globals.playersOnDevice==2)
		{
			if (horizontal2 >0 && horizontal2 <lastHorizontal2) lastChangeTime2=0;
			if (horizontal2 <0 && horizontal2 >lastHorizontal2) lastChangeTime2=0;
			
			if (Time.time-lastChangeTime2>0.3f)
			{
				const float h=0.1f;
				if (horizontal2 >h && horizontal2 >lastHorizontal2) Right2();
				else if (horizontal2 < -h && horizontal2<lastHorizontal2) Left2();	
			}				
		}
		             
		// The sound plays on press; the selection fires on release.
		if (Input.GetButtonDown("Fire2") || Input.GetButtonDown("Fire2_2") || Input.GetButtonDown("Click")) 
		    audio.PlayOneShot(click);
		
		if (Input.GetButtonUp ("Fire2")) Selected();
		if (Input.GetButtonUp ("Fire2_2")) Selected2();
		
		// A press over backButton in either GUI camera only shows its pressed state; leaving waits
		// for the release.
		if(Input.GetButtonDown("Click"))
    	{
		        Ray ray=guiCamera.ScreenPointToRay(Input.mousePosition);
        		RaycastHit hit;
				if (Physics.Raycast(ray, out hit))
				{
					GameObject h=hit.collider.gameObject;
					if (h.name=="backButton")
					{
						h.GetComponent<CustomButton>().ClickDown();
					}
				}
				
				ray=guiCamera2.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out hit))
				{
					GameObject h=hit.collider.gameObject;
					if (h.name=="backButton")
					{
						h.GetComponent<CustomButton>().ClickDown();
					}
				}
				
		}
		if (Input.GetButtonUp("Click"))
    	{
		        Ray ray=guiCamera.ScreenPointToRay(Input.mousePosition);
        		RaycastHit hit;
				GameObject h;
				if (Physics.Raycast(ray, out hit))
				{
					h=hit.collider.gameObject;
					if (h.name=="backButton")
					{
						h.GetComponent<CustomButton>().ClickUp();
						Application.LoadLevel(PREVIOUS_SCREEN);
						return;
					}
				}
				
				ray=guiCamera2.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out hit))
				{
					h=hit.collider.gameObject;
					if (h.name=="backButton")
					{
						h.GetComponent<CustomButton>().ClickUp();
						Application.LoadLevel(PREVIOUS_SCREEN);
						return;
					}
				}
				    
				
				// Released clicks split each player's box into left-step, select and right-step
				// zones. With two players the bounds become 0.415 and 0.58.
				Vector2 mouse=Input.mousePosition;
				float threshold1=0.33f;
				float threshold2=0.66f;
				if (Globals.playersOnDevice==2)
				{
					threshold1=0.25f+threshold1/2;
					threshold2=0.25f+threshold2/2;
				}
				if (box1.Contains(mouse))
				{
					if ((mouse.x-box1.x)/box1.width<threshold1) Left();
					else if ((mouse.x-box1.x)/box1.width>threshold2) Right();
					else 
					{
						Selected();
					}
				}
				else if (box2.Contains(mouse))
				{
					if (flip==-1)
					{
						// Reflects the point through box2's centre to undo the half turn; with x=0
						// and width 800, x=100 becomes 700.
						mouse=new Vector3(2*box2.x+box2.width-mouse.x, 2*box2.y+box2.height-mouse.y);	
					}
					if ((mouse.x-box2.x)/box2.width<threshold1) Left2();
					else if ((mouse.x-box2.x)/box2.width>threshold2) Right2();
					else 
					{
						Selected2();
					}
				}
		}
		    // Targets are recomputed each frame from the current slots, and FixedUpdate eases
		    // toward them.
		    toAngle=360*currentCharacter/numberOfCharacters; 
			toAngle2=360*currentCharacter2/numberOfCharacters;
			
			
			lastHorizontal=horizontal;
			lastHorizontal2=horizontal2;
	}
	
	/// <summary>
	/// Once the host accepts this player, lockPlayer ignores further picks. The host calls
	/// RequestCharacter directly; a client sends it to the server.
	/// </summary>
	void Selected()
	{
		if (lockPlayer) return;
		if (Network.isServer)
		{
			RequestCharacter(Globals.playerNumber, animals[currentCharacter]);
		}
		else
		{
			networkView.RPC("RequestCharacter", RPCMode.Server, Globals.playerNumber, animals[currentCharacter]);
		}	
	}
	
	void Selected2()
	{
		if (lockPlayer2) return;
		if (Network.isServer)
		{
			RequestCharacter(Globals.playerNumber2, animals[currentCharacter2]);
		}
		else
		{
			networkView.RPC("RequestCharacter", RPCMode.Server, Globals.playerNumber2, animals[currentCharacter2]);
		}	
	}
	
	[RPC]
	public void LoadLevel(string n)
	{
		// Each peer rebuilds animalToPlayer from the six playerToAnimal entries before leaving, so
		// the table matches what Mark recorded.
		for (int i=0; i<Globals.animalToPlayer.Length; i++) Globals.animalToPlayer[i]=-1;
		for (int i=0; i<6; i++)
		{
			int ai=Globals.playerToAnimal[i];
			if (ai>=0) Globals.animalToPlayer[ai]=i;
		}
		MainGame.YOUR_CAR=animals[currentCharacter];
		if (Globals.playersOnDevice==2) MainGame.YOUR_CAR2=animals[currentCharacter2];
		else MainGame.YOUR_CAR2=-1;
		
		Application.LoadLevel(n);	
	}
	
	/// <summary>
	/// The old slot goes back to waiting only if no other player has its animal in playerToAnimal.
	/// The new slot then cheers and plays its animal's sound.
	/// </summary>
	void SetMark(int player, int character, int lastCharacter)
	{
		bool free=true;
		for (int i=0; i<6; i++)
		{
		    if (i!=player)
			    if (Globals.playerToAnimal[i]==animals[lastCharacter]) free=false;
		}
		if (free) CharacterWait(lastCharacter);
		networkView.RPC("Mark", RPCMode.All, player, character);
		playSound(animals[character]);
		CharacterCheer(character);
	}
	
	void Left()
	{
		if (lockPlayer) return;
		lastCharacter=currentCharacter;
		int tries=0; 
		// The assignment inside the index steps one slot left, wrapping 0 to 5, and the loop keeps
		// stepping past locked slots. It moves at most six times, so if every slot is locked it
		// ends where it began.
		while (tries<6 && locked[currentCharacter= (currentCharacter-1+numberOfCharacters)%numberOfCharacters]) 
		{
			tries++;
		}
		SetMark(Globals.playerNumber, currentCharacter, lastCharacter);
		lastChangeTime=Time.time;
	}
	
	void Right()
	{
		if (lockPlayer) return;
		lastCharacter=currentCharacter;
		int tries=0;
		// Same search as Left, stepping right: slot 5 wraps to 0.
		while (tries<6 && locked[currentCharacter= (currentCharacter+1)%numberOfCharacters]) 
		{
			tries++;
		}
		SetMark(Globals.playerNumber, currentCharacter, lastCharacter);
		lastChangeTime=Time.time;
	}
	
	void Left2()
	{
		if (lockPlayer2) return;
		lastCharacter2=currentCharacter2;
		int tries=0; 
		while (tries<6 && locked[currentCharacter2= (currentCharacter2-1+numberOfCharacters)%numberOfCharacters]) 
		{
			tries++;
		}
		SetMark(Globals.playerNumber2, currentCharacter2, lastCharacter2);
		lastChangeTime2=Time.time;
	}
	
	void Right2()
	{
		if (lockPlayer2) return;
		lastCharacter2=currentCharacter2;
		int tries=0;
		while (tries<6 && locked[currentCharacter2= (currentCharacter2+1)%numberOfCharacters]) 
		{
			tries++;
		}
		SetMark(Globals.playerNumber2, currentCharacter2, lastCharacter2);
		lastChangeTime2=Time.time;
	}
	
	void playSound(int C)
	{
		AnimalSounds.audio.PlayOneShot(squarks[C]);
	}
	
	void FixedUpdate()
	{
		// Steps toSpeed degrees the shorter way round and wraps into 0..360; at 300 with target 0
		// the difference is 300>=180, so it climbs 301, 302 … 359, 0. On equal angles neither test
		// holds and it stays still.
		if ((angle<toAngle && toAngle-angle<180) || (angle-toAngle>=180)) angle=(angle+toSpeed)%360;
		else if ((angle>toAngle && angle-toAngle>-180) || (angle-toAngle<=-180)) angle=(angle-toSpeed+360)%360;
		origin.transform.eulerAngles=new Vector3(0,-angle,0);
		
		if ((angle2<toAngle2 && toAngle2-angle2<180) || (angle2-toAngle2>=180)) angle2=(angle2+toSpeed)%360;
		else if ((angle2>toAngle2 && angle2-toAngle2>-180) || (angle2-toAngle2<=-180)) angle2=(angle2-toSpeed+360)%360;
		origin2.transform.eulerAngles=new Vector3(0,-angle2,0);
		
		
	}
	
	void CharacterCheer(int characterNumber)
	{
		characters[characterNumber].animation.CrossFade("cheering2");
		characters[characterNumber].animation["cheering2"].wrapMode=WrapMode.Loop;
	}
	
	void CharacterWait(int i)
	{
		characters[i].animation.CrossFade("driving");
		characters[i].animation["driving"].normalizedTime=0.5f;
		characters[i].animation["driving"].wrapMode=WrapMode.Once;
		characters[i].animation["driving"].speed=0;	
	}
	
	/// <summary>
	/// Turns an animal id back into its slot index, falling back to 0 when no slot matches.
	/// </summary>
	int AnimalNumber(int C)
	{
		for (int i=0; i<6; i++)
		{
			if (animals[i]==C) return i;
		}
		return 0;
	}
	[RPC]
	public void Mark(int playerNumber, int characterNumber)
	{
		// Arguments arrive over the network, so out-of-range player or slot numbers are dropped
		// before indexing.
		if (playerNumber<0 || playerNumber>=PP.Length || playerNumber>=Globals.playerToAnimal.Length) return;
		if (characterNumber<0 || characterNumber>=animals.Length) return;
		float d=0.6f;
		// Puts the marker on a circle of radius 0.6 at height 29. Slot 1 sits at 60°, giving
		// x≈0.52, z≈-0.30, and the marker is turned to -60°.
		PP[playerNumber].transform.localPosition=new Vector3(d*Mathf.Sin(characterNumber*2*Mathf.PI/6),29,-d*Mathf.Cos(characterNumber*2*Mathf.PI/6));
		PP[playerNumber].transform.localEulerAngles=new Vector3(0, -characterNumber*360/6,0);	
		Globals.playerToAnimal[playerNumber]=animals[characterNumber];
	}
	
	[RPC]
	public void RequestCharacter(int playerNumber, int animalNumber)
	{
		if (animalNumber<0 || animalNumber>=Globals.animalToPlayer.Length) return;
		if (playerNumber<0 || playerNumber>=Globals.playerToAnimal.Length) return;
		// First request wins; the host alone writes animalToPlayer here, so two players asking for
		// the same animal cannot both get it, and a player who already holds one gets no second.
		if (Globals.animalToPlayer[animalNumber] == -1 && System.Array.IndexOf(Globals.animalToPlayer, playerNumber) == -1)
		{
			Globals.animalToPlayer[animalNumber]=playerNumber;
			Debug.Log("Animal "+animalNumber+" is free");
			// Counts grants on the host only, since RequestCharacter is sent to the server.
			lockedPlayers++;
			networkView.RPC("CharacterAccepted", RPCMode.All, true, playerNumber, animalNumber);
			if (lockedPlayers==Globals.numberOfPlayers)
			{
				Debug.Log("lockedPlayers="+lockedPlayers+" NumberOfPlayers="+Globals.numberOfPlayers);
				networkView.RPC("LoadLevel", RPCMode.All, "ChooseRace");
			}
		}
		else
		{
			Debug.Log("Rejected");
			networkView.RPC("CharacterAccepted", RPCMode.All, false, playerNumber, animalNumber);	
		}
		
	}
	[RPC]
	public void CharacterAccepted(bool accepted, int playerNumber, int animalNumber)
	{
		if (accepted) 
		{
			// The locally owned player whose request won stops taking input.
			if (playerNumber==Globals.playerNumber) lockPlayer=true;
			if (playerNumber==Globals.playerNumber2) lockPlayer2=true;
			int an=AnimalNumber(animalNumber);
			Debug.Log("" + an);
			bubbles[an].active=true;
			// Set before the Right calls so their search skips this slot; a local player sitting
			// on a slot someone else just took is moved on.
			locked[an]=true;
			if (playerNumber!=Globals.playerNumber && an==currentCharacter) Right();
			if (playerNumber!=Globals.playerNumber2 && an==currentCharacter2) Right2();
		}
		else
		{
			Debug.Log("***Not accepted***");
		}
	}
	
	
	/// <summary>
	/// Turns the camera's normalized viewport rect into pixels, bottom-left origin, so Update can
	/// test it against Input.mousePosition.
	/// </summary>
	private Rect  ViewRect(Camera cam)
	{
		Rect  r=cam.rect;
		return new Rect(r.x*Screen.width, cam.rect.y*Screen.height,
			cam.rect.width*Screen.width, 
				cam.rect.height*Screen.height); 
	}
	
	bool isServer()
	{
		return Network.isServer;
	}
}
