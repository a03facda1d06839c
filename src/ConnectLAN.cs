/*
 * Draws the title lobby with immediate-mode GUI and sets up networking before the character
 * screen. OnGUI scales a layout 300 units high to the screen and draws one of three menus chosen
 * by mode. The multiplayer menu polls the host list that GetHostList requests every second, and
 * lets the player create a server or join a listed one. When the host starts, it numbers the
 * players and sends each remote one its number by RPC. Clients load the first level when
 * AssignPlayerNumber arrives, and the host loads it right after sending.
 */
using System;
using UnityEngine;

public class ConnectLAN : MonoBehaviour
{
	public GUISkin skin;
	public Texture flagTexture,flagPrivateTexture,world, googleSignIn;
	enum MODE
	{
		MAIN_MENU,
		MULTIPLAYER_MENU,
		PRIVATE_MENU
	}
	MODE mode;
	/// <summary>
	/// Used as the game type when registering and listing hosts, so hosts and clients must share
	/// it.
	/// </summary>
	public static string GAME_NAME = "ZooKartRacing"; // Game identifier
	/// <summary>
	/// Static, so the room name can still be read after leaving this screen, as when the host
	/// re-registers at race start.
	/// </summary>
	public static string roomName = "ROOM";
	int playerCount = 0; //Just to show.
	string firstLevel="ChooseCharacter";
	string getIP=string.Empty;
	string getRoomName=string.Empty;
	string info="info";
	// Use this for initialization
	void Start ()
	{
		MasterServer.updateRate = 1;

		Globals.setupAndroidJava ();

		Globals.InitGooglePlay ();
	}

	void GetHostList(){
		MasterServer.RequestHostList (GAME_NAME);
	}

	void MainMenu(){
		CenterText("Wild Animal Racing\n");
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		// Single player drops any connection and host registration before leaving.
		if (GUILayout.Button (flagTexture)) {
			Globals.multiplayer=false;
			Network.Disconnect ();
			MainGame.isClient=false;
			MasterServer.UnregisterHost();
			Application.LoadLevel (firstLevel);
		}
		CenterText("Start Single Player Game");
		GUILayout.EndVertical();
		GUILayout.Label("  ");
		GUILayout.BeginVertical();
		if (GUILayout.Button (world)) {
			mode = MODE.MULTIPLAYER_MENU;
			roomName=System.Environment.UserName;
			// Asks for a host list at once and then each second until CancelInvoke stops it.
			InvokeRepeating("GetHostList",0,1);
		}
		CenterText("Join Public Game");
		GUILayout.EndVertical();
		GUILayout.BeginVertical();
		if (GUILayout.Button (flagPrivateTexture)) {
			mode = MODE.PRIVATE_MENU;
			roomName=System.Environment.UserName;
			InvokeRepeating("GetHostList",0,1);
		}
		CenterText("Private Game");
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
	}
	void StartCenter(){
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
	}
	void EndCenter(){
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	void CenterText(string s){
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(s);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	void OnGUI(){
		// The layout is built for a height of 300 units. On a 900-pixel screen the factor is 3,
		// and the area size is divided by it so the area still covers the whole screen.
		float UI_ScaleFactor = Screen.height/300f;
		GUI.matrix = Matrix4x4.Scale(Vector3.one*UI_ScaleFactor);
		GUI.skin = skin;
		GUILayout.BeginArea (new Rect (0, 0, Screen.width / UI_ScaleFactor, Screen.height / UI_ScaleFactor));
		GUILayout.BeginHorizontal ();
		GUILayout.FlexibleSpace ();
		GUILayout.BeginVertical ();
		if (mode == MODE.MAIN_MENU) {
			MainMenu ();
		} else if (mode == MODE.MULTIPLAYER_MENU) {
			MultiPlayerMenu ();
		} else if (mode == MODE.PRIVATE_MENU) {
			PrivateMenu ();
		}
		GUILayout.EndVertical ();
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
		GUILayout.EndArea ();
	}
	void PrivateMenu(){
		GUILayout.Label("Enter name of game to connect to");
		roomName=GUILayout.TextField(roomName);
	}
	void MultiPlayerMenu ()
	{
		// Reads the list cached from the last request; it is empty until the first answer arrives.
		HostData[] data = MasterServer.PollHostList ();

		if (Network.isServer) {
			CenterText("Room: "+roomName);
			CenterText("---------Players-----------");
			GUILayout.Label("1) You");
			for(int i=0;i<Network.connections.Length;i++){
	        	GUILayout.Label((i+2)+") "+Network.connections[i].ipAddress);
			}
			if(GUILayout.Button ("Destroy Game")) {
				Network.Disconnect();
				MasterServer.UnregisterHost();
			}
	    }
		if (Network.isServer) {
			if (GUILayout.Button (flagTexture)) {
				Globals.multiplayer=true;
				Debug.Log("Connections="+Network.connections.Length);
				// The host counts its players on the device plus each connection.
				Globals.numberOfPlayers=Network.connections.Length+Globals.playersOnDevice;
				networkView.RPC("AssignNumberOfPlayers",RPCMode.All,Globals.numberOfPlayers);
				// The host takes 0, and 1 too if two people play on this device; remote players
				// get the next numbers in connection order. With one local player and two
				// connections the numbers are 0, 1 and 2.
				int nextPlayerNumber=0;
				Globals.playerNumber=nextPlayerNumber++;
				if(Globals.playersOnDevice==2){
					Globals.playerNumber2=nextPlayerNumber++;
				}
				for(int i=0;i<Network.connections.Length;i++){
					networkView.RPC("AssignPlayerNumber",Network.connections[i],nextPlayerNumber++);
				}
				Application.LoadLevel(firstLevel);
			}
			CenterText("Start Multiplayer Game");
			CenterText("("+(Network.connections.Length+Globals.playersOnDevice)+" players)");
		} else if (Network.isClient) {
			CenterText("Game:"+roomName+"");
			CenterText("-----------------");
			CenterText(Globals.numberOfPlayers+" players");
			CenterText("Waiting for Host to start game");
			if (GUILayout.Button ("Leave Game")) {
				Network.Disconnect();
				MainGame.isClient=false;
			}
		}
		if ((!Network.isServer) && (!Network.isClient)) {
			CenterText("GAMES");
			GUILayout.BeginHorizontal();
			roomName=GUILayout.TextField(roomName);
			GUILayout.Space (5);
			if (GUILayout.Button ("Create")) {
				// Without a public address the server is started with NAT punchthrough.
				bool isNAT = Network.HavePublicAddress ()?false:true;			 
				int MAX_ALLOWED_CONNECTIONS=5;
				info = Network.InitializeServer (MAX_ALLOWED_CONNECTIONS, Globals.PORT, isNAT).ToString ();
				MasterServer.RegisterHost (GAME_NAME, roomName,"Public Room");
				MainGame.isHost = true;
				// The creator of a room is player 0.
				Globals.playerNumber=0;
			}
			GUILayout.EndHorizontal();
			if(data.Length==0){
			GUILayout.Label("-------No Open Games------");
			}else{
				GUILayout.Label("--------Open Games---------------");
			}			
			foreach (HostData d in data) {
				GUILayout.BeginHorizontal ();
				string gameText = d.gameName + " " + d.connectedPlayers + " / " + d.playerLimit;
				GUILayout.Label (gameText);
				GUILayout.Space (5);
				string hostInfo;
				hostInfo = "[";
				foreach (string host in d.ip)
					hostInfo = hostInfo + host + ":" + d.port + "\n";
				hostInfo = hostInfo + "]";
				GUILayout.Label (d.comment);
				GUILayout.Space (5);
				GUILayout.FlexibleSpace ();
				if (GUILayout.Button ("JOIN")) {
					roomName=d.gameName;
					Network.Connect(d);
					MainGame.isClient=true;
				}
				GUILayout.EndHorizontal ();
			}
		}
		GUILayout.FlexibleSpace();
	}

	// Update is called once per frame
	void Update ()
	{
		// Escape from the public list returns to the main menu and stops the host-list polling;
		// from any other mode it leaves for the title screen.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if(mode==MODE.MULTIPLAYER_MENU){
				mode=MODE.MAIN_MENU;
				CancelInvoke();
			}else{
				Application.LoadLevel("TitleScreen");
			}
		}
	}

	/// <summary>
	/// Each new connection recomputes the count and broadcasts it, so waiting clients can show it.
	/// </summary>
	void OnPlayerConnected (NetworkPlayer player)
	{
		Debug.Log ("Player " + playerCount + " connected from " + player.ipAddress + ":" + player.port + " id:" + player.ToString ());
		Globals.numberOfPlayers=Network.connections.Length+Globals.playersOnDevice;
		networkView.RPC("AssignNumberOfPlayers",RPCMode.All,Globals.numberOfPlayers);
	}

	void OnConnectedToServer ()
	{
		info = "Connected id:" + Network.player.ToString ();
		Debug.Log (">>Connected to server id:" + Network.player.ToString ());
	}

	static void PublicHostListRecieved ()
	{
	}
	
	[RPC]
	void OnMasterServerEvent (MasterServerEvent msEvent)
	{
		if (msEvent == MasterServerEvent.RegistrationSucceeded) {
			Debug.Log ("Server registered");
		} else {
			Debug.Log ("Master Server Event:" + msEvent);
		}
		if (msEvent == MasterServerEvent.HostListReceived && mode == MODE.MULTIPLAYER_MENU) {
			PublicHostListRecieved ();
		}		
	}
	
	void OnFailedToConnectToMasterServer (NetworkConnectionError infox)
	{
		Debug.Log (">>Could not connect to master server: " + infox);
		info = infox.ToString ();
	}
	/// <summary>
	/// A client receives its number only when the host starts, so it loads the first level here.
	/// </summary>
	[RPC]
	void AssignPlayerNumber (int n)
	{
		Globals.playerNumber = n;
		Debug.Log ("Set Player Number=" + n);
		Application.LoadLevel (firstLevel);
	}	
	[RPC]
	void AssignNumberOfPlayers(int n){
		Globals.numberOfPlayers=n;
	}
	[RPC]
	void LoadLevel (string n)
	{
		Application.LoadLevel (n);
	}
}
