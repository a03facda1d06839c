/*
 * Runs a kart race round in Unity: each map in Globals.mapSet is raced in turn, and per-car state
 * is held in carsData, indexed by the same car number as cars. Update drives the race through the
 * MODE values (LOADING, INTRO, COUNTDOWN, RACE, RUNNERS_UP, END), and FixedUpdate moves the cars.
 * Local input is read in UpdateCarInputs and reaches the server through SendInputs. On a host or
 * single device, MoveCar applies it, and MoveAICar drives computer cars. Scores, items, places and
 * HUD text reach every peer through RPCs, and a second local player gets a cloned GUI whose
 * objects carry a "_2" suffix and are found through Get2.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class MainGame : MonoBehaviour {
	/// <summary>
	/// Modes travel between peers as ints through SetModeOnAll, so every peer must declare them in
	/// this same order.
	/// </summary>
	enum MODE {LOADING,INTRO,COUNTDOWN,RACE,RUNNERS_UP,END};
	/// <summary>
	/// Set in Start so other scripts can reach the running game through the class.
	/// </summary>
	public static MainGame instance;
	public Camera loadingCamera;
	public static bool USE_ACCELEROMETER=false;
	public GameObject GUIHolder;
	GameObject GUIHolder2;
	/// <summary>
	/// Index into cars and carsData of the first local player. Being static, it keeps its value
	/// across level loads.
	/// </summary>
	public static int YOUR_CAR=3; // Your Car
	/// <summary>
	/// A value of -1 means there is no second local player. Start forces -1 when splitScreen is
	/// NONE.
	/// </summary>
	public static int YOUR_CAR2=-1;
	public enum SPLITSCREEN{NONE,ABOVE_BELOW,SIDE_BY_SIDE,PORTRAIT_OPPOSITE,PORTRAIT_ABOVE,OPPOSITE};	
	/// <summary>
	/// Has ten slots, but SetCarData fills only as many as there are cars, and most loops stop at
	/// six.
	/// </summary>
	Car [] carsData=new Car[10];
/// <summary>
/// Latest steering and throttle per car, written by SendInputs and read by FixedUpdate and
/// AdjustCamera.
/// </summary>
Inputs[] inputs=new Inputs[6];
	List<Vector3> waypoints=new List<Vector3>();
	Camera guiCamera;
	Camera guiCamera2;
	/// <summary>
	/// Car numbers of the local players, rebuilt in Start with one or two entries and used to loop
	/// over local HUDs and cameras.
	/// </summary>
	int [] YourCars={-1,-1,-1,-1,-1,-1};
	public AudioClip readySound1;
	public AudioClip goSound;
	public GameObject rain;
public AudioClip swoosh;
public AudioClip pop;
public AudioClip explosionSound;
public GameObject rocketIcon;
public GameObject bananaIcon;
public GameObject hammerIcon;
public GameObject spikeIcon;
public GameObject bubbleIcon;
GameObject currentIcon;
public GameObject collectHolder;
public GameObject explosion;
public static bool isClient=false;
public static bool isHost=false;
public GameObject music;
public GameObject cheer;
public GameObject[] shadows;
	public GameObject countdownClock;
	public GameObject multiInfo;
	public GameObject[] cars;
	public GameObject geerStick;
	public GameObject[] mapCars;
	public AudioClip coinSound;
	public AudioClip brakingSound;
public GameObject speedText;
public TextMesh infoText;
	public GameObject ground;
	public GameObject colorCube;
	public GameObject clockText;
	public GameObject completedText;
	/// <summary>
	/// Cleared when sampling the ground texture throws, so isOffroad stops sampling for the rest of
	/// the race. SetupRace sets it again.
	/// </summary>
	bool readableTexture=true;
	public Texture2D groundTexture;
	
	public GameObject WinText;
	public GameObject WinTime;
	public GameObject positionText;
	public Bezier guideBezier;
	
	/// <summary>
	/// Points by finishing place, indexed by place-1: first gets 1000 and sixth gets 0.
	/// </summary>
	int[] scorePoints={1000,750,500,250,100,0};
public GameObject rocket;
public GameObject banana;
public GameObject hammer;
	
public GameObject[] map;
public string[] mapScenes;
public GameObject guiMap;
/// <summary>
/// Index into Globals.mapSet; GotoNextLevel advances it until the set is used up.
/// </summary>
int raceNumber=0;  //racenumber in round
public int mapNumber=0;
GameObject trafficlight;
GameObject trafficlight2;
	GameObject thisMap;
public GameObject background;
public GameObject background2;

/// <summary>
/// -1 in OPPOSITE mode. It is passed as the flip argument for the second player so that touch and
/// mouse positions are mirrored inside that player's view.
/// </summary>
float flipped=1.0f;
	public static SPLITSCREEN splitScreen=SPLITSCREEN.NONE;
	
public GameObject speedhand;
	float mapscale=1.0f;
	enum TOUCHTYPE{STEERING,ACCELERATION};
	TOUCHTYPE mouseType;
	Vector3 startMouse;
	public GameObject infinitePlane;

public GameObject LeftGUI;
public GameObject RightGUI;
GameObject mapHolder;
public GameObject scoreText;
public GameObject lapsText;
	float startTime;
	float startTimeOfMode=0.0f;
	MODE mode=MODE.INTRO;
	float offRoadSpeed=2.0f;
	Camera cam1;
	Camera cam2;
int slowestHuman=0;
int fastestHuman=0;
int numberOfHumansCrossed=0;
int lastcolor;

	/// <summary>
	/// Number of slices asked of the guide Bezier when building waypoints.
	/// </summary>
	int wayPointSlices=20;
	/// <summary>
	/// -1 when the guide curve is marked reverse; CreateWayPoints then reverses the waypoint list.
	/// </summary>
	int direction=-1;
	/// <summary>
	/// Counts Update frames spent in LOADING, which spaces out the additive scene load and
	/// MapLoaded.
	/// </summary>
	int loadingFrames=0;
	int levelPrefix=10;
	
	GameInfo gameinfo;
	int lastOrder=1;

	string KPH="km/h";
	string POINTS="Points";
	string WRONGWAY="Wrong way";
	string OFFPATH="Off the path";
	string collected="";

	/// <summary>
	/// Tuning applied once per FixedUpdate step: speed added per unit of throttle, coasting
	/// multiplier, and radians of turn per unit of speed and steering.
	/// </summary>
	float acceleration=0.1f;
	float friction=0.97f;
	float turn=0.006f;
	/// <summary>
	/// Starting topSpeed of every car each race; Diamonds and the single-player catch-up code move
	/// it from here.
	/// </summary>
	float maxSpeed=6.0f;
	/// <summary>
	/// Speed cap used instead of topSpeed while a car is in BOOST mode.
	/// </summary>
	float boostSpeed=12.0f;
	/// <summary>
	/// Per-finger touch state, indexed by Touch.fingerId: last position, which control zone the
	/// finger began in, and which local car's view it began in.
	/// </summary>
	Vector2[] startTouch=new Vector2[10];
	TOUCHTYPE[] touchType=new TOUCHTYPE[10];
	int[] touchCar=new int[10];
	/// <summary>
	/// Car whose view the current mouse press began in; -1 before any press.
	/// </summary>
	int mouseCar=-1;
	float wheelAngle=15.0f;
	int totalLaps=3;
	/// <summary>
	/// Seconds the current mode lasts; Update moves on once this much time has passed since
	/// startTimeOfMode, and a value of 0 stops that.
	/// </summary>
	float timeOfMode=1000.0f;
	/// <summary>
	/// Index 0 is a placeholder, so orderText[place] reads directly for places 1 to 6.
	/// </summary>
	string[] orderText={"0th","1st","2nd","3rd","4th","5th","6th"};
	/// <summary>
	/// Next finishing place to award, starting at 1. CalcFinalScores sets it to 100, which marks
	/// the race's scores as final and stops hasCarFinished.
	/// </summary>
	int places=1;
	/// <summary>
	/// finishingOrder[place-1] holds the car number that took that place, or -1.
	/// </summary>
	int[] finishingOrder=new int[]{-1,-1,-1,-1,-1,-1,-1,-1};

/// <summary>
/// Maps each renamed object in the cloned GUI ("name_2") to the object; only the first object with
/// a given name is kept.
/// </summary>
Dictionary<string,GameObject> quickMap=new Dictionary<string,GameObject>();


/// <summary>
/// Startup order matters: split-screen mode and the cloned GUI are set up first, then strings,
/// cameras and the first race, and only then are viewport rects assigned from the player cameras.
/// </summary>
void Start(){
	infoText.gameObject.active=false;
	colorCube.gameObject.active=false;
if(splitScreen==SPLITSCREEN.NONE){
	YOUR_CAR2=-1;
}

// YourCars gets one entry, or two when a second local car is chosen.
if(YOUR_CAR2==-1){
	YourCars=new int[]{YOUR_CAR};
}else{
	YourCars=new int[]{YOUR_CAR,YOUR_CAR2};
}

guiCamera=Globals.GetChild(GUIHolder,"Camera").camera;
Debug.Log("Splitscreen = "+splitScreen);

// The portrait modes set the orientation and then turn into their landscape counterparts, so later
// code only tests OPPOSITE and ABOVE_BELOW.
if(splitScreen==SPLITSCREEN.PORTRAIT_OPPOSITE){
	Screen.orientation=ScreenOrientation.Portrait;
	splitScreen=SPLITSCREEN.OPPOSITE;
	Debug.Log("Screen.orientation="+Screen.orientation);
}

if(splitScreen==SPLITSCREEN.PORTRAIT_ABOVE){
	Screen.orientation=ScreenOrientation.Portrait;
	splitScreen=SPLITSCREEN.ABOVE_BELOW;
	Debug.Log("Screen.orientation="+Screen.orientation);
}

if(splitScreen==SPLITSCREEN.OPPOSITE){
	flipped=-1.0f;
}

// The GUI is cloned for the second player, and every descendant gets "_2" appended so Get2 can
// find the copy of any original object by name.
if(splitScreen!=SPLITSCREEN.NONE){
	GUIHolder2=(GameObject)Instantiate(GUIHolder);
	guiCamera2=Globals.GetChild(GUIHolder2,"Camera").camera;
	Transform[] components=GUIHolder2.GetComponentsInChildren<Transform>(true);
	foreach(Transform trans in components){
		trans.gameObject.name=trans.gameObject.name+"_2";
		GameObject val;
		// TryGetValue skips names already registered, so repeated names don't throw on Add; the
		// first object found keeps the key.
		if(!quickMap.TryGetValue(trans.gameObject.name,out val)){
			quickMap.Add(trans.gameObject.name,trans.gameObject);
		}
	}
	// Moves the clone 25 units down, away from the original GUI.
	GUIHolder2.transform.Translate(0,-25,0);

	Get2(rain).active=false;
}

rain.active=false;

	Globals.LoadLanguage();
	// Spaces are removed because the unit is appended straight after the speed number in
	// SetSpeedometer.
	KPH=T(KPH).Replace(" ","");  // get locale version of these strings
	POINTS=T(POINTS);
	OFFPATH=T(OFFPATH)+"!";
	WRONGWAY=T(WRONGWAY)+"!";
	FINISHED=T(FINISHED)+"!";
	orderText=new string[]{"0th",T("1st"),T("2nd"),T("3rd"),T("4th"),T("5th"),T("6th")};

	trafficlight=GameObject.Find("Traffic Light");
	trafficlight2=GameObject.Find("Traffic Light2");
	// cam1 is still unset at this point, so this call sizes the GUI to the whole screen and the
	// cam2 branch is skipped; Update realigns both every frame once the cameras exist.
	AlignGUI(cam1,LeftGUI,RightGUI);
	if(cam2!=null){
		AlignGUI(cam2,Get2(LeftGUI),Get2(RightGUI));
	}

mapHolder=GameObject.Find("Map Holder");
// Deactivates everything under the map holder but then reactivates the holder object itself.
mapHolder.SetActiveRecursively(false);
mapHolder.active=true;

for(int j=0;j<6;j++){
	inputs[j]=new Inputs();
}

Globals.initServer();

instance=this;
// Network state updates are sent 50 times per second.
Network.sendRate=50;
mapNumber=Globals.mapSet[0];

// A player's camera is the "Camera" child of the car's own "Camera" child.
cam1=Globals.GetChild(Globals.GetChild(cars[YOUR_CAR],"Camera"),"Camera").camera;
cam2=null;
if(YOUR_CAR2>=0){
	cam2=Globals.GetChild(Globals.GetChild(cars[YOUR_CAR2],"Camera"),"Camera").camera;
	// With two local cars, each camera's SetLights gets its own car's directional light as active
	// and the other car's light as inactive.
	cam1.gameObject.GetComponent<SetLights>().activeLight=Globals.GetChild(cam1.transform.parent.gameObject,"Directional light");
	cam1.gameObject.GetComponent<SetLights>().inactiveLight=Globals.GetChild(cam2.transform.parent.gameObject,"Directional light");

	cam2.gameObject.GetComponent<SetLights>().inactiveLight=Globals.GetChild(cam1.transform.parent.gameObject,"Directional light");
	cam2.gameObject.GetComponent<SetLights>().activeLight=Globals.GetChild(cam2.transform.parent.gameObject,"Directional light");
	
}


// SetupRace may switch to LOADING, in which case the map is finished later from Update.
SetupRace();
	Camera back=Globals.GetChild(background.transform.parent.gameObject,"Camera").camera;
	Camera back2=Globals.GetChild(background2.transform.parent.gameObject,"Camera").camera;
	SetTextAll(WinText,"");
	SetTextAll(WinTime,"");

// Viewport rects start at the bottom-left, so in ABOVE_BELOW and OPPOSITE the second player gets
// the top half and the first player the bottom half.
if(splitScreen==SPLITSCREEN.ABOVE_BELOW||splitScreen==SPLITSCREEN.OPPOSITE){
	cam2.rect=new Rect(0,0.5f,1,0.5f);
	cam1.rect=new Rect(0,0,1,0.5f);
}else if(splitScreen==SPLITSCREEN.SIDE_BY_SIDE){
	cam1.rect=new Rect(0,0,0.5f,1);
	cam2.rect=new Rect(0.5f,0,0.5f,1);
}

// The GUI and background cameras copy the rects of the player cameras so that each player's HUD
// and sky sit over that player's view.
if(splitScreen!=SPLITSCREEN.NONE){
	guiCamera2.gameObject.active=true;
	
	guiCamera.rect=cam1.rect;
	if(cam2!=null){
		guiCamera2.rect=cam2.rect;
	}
	
	back2.gameObject.active=true;
	back.camera.rect=cam1.rect;
	back2.camera.rect=cam2.rect;
}
// In OPPOSITE mode, every camera of the second player is turned half a turn about its view axis,
// so that player sees the picture upright from across the device.
if(splitScreen==SPLITSCREEN.OPPOSITE){
	back2.transform.RotateAroundLocal(back2.transform.forward,-Mathf.PI);
	guiCamera2.transform.RotateAroundLocal(guiCamera2.transform.forward,-Mathf.PI);
	cam2.transform.RotateAroundLocal(Vector3.forward,-Mathf.PI);
}

// Cars are moved by FixedUpdate only where isClient is false, so on a client their rigidbodies are
// made kinematic and don't collide.
if(isClient){
	for(int i=0;i<cars.Length;i++){
		cars[i].rigidbody.isKinematic=true;
		cars[i].rigidbody.detectCollisions=false;
	}
}
cheer.audio.Play();
}

/// <summary>
/// Converts a camera's normalized viewport rect to pixels. For example, (0,0.5,1,0.5) on a 1280x720
/// screen gives (0,360,1280,360).
/// </summary>
Rect ViewRect(Camera cam1){
	Rect rect=cam1.rect;
	return new Rect(rect.x*Screen.width,cam1.rect.y*Screen.height,cam1.rect.width*Screen.width,cam1.rect.height*Screen.height);
}
/// <summary>
/// Pushes LeftGUI and RightGUI out to x = ±ortho*width/height of the camera's viewport, keeping
/// their y and z. On a full 1280x720 screen with ortho 10 that gives ±17.78; on a half-height
/// 1280x360 view it gives ±35.56. LeftGUI must not be null, since its position is read before any
/// check. With two players on the device, the TOP and BOTTOM children are scaled by 1.5.
/// </summary>
public static void AlignGUI(Camera cam1,GameObject LeftGUI,GameObject RightGUI,float ortho=10){
	Vector3 scale1=LeftGUI.transform.localPosition;
	Vector3 scale2=Vector3.zero;
	if(RightGUI!=null){
		scale2=RightGUI.transform.localPosition;
	}
	float width=Screen.width;
	float height=Screen.height;
	if(cam1!=null){
		width=Screen.width*cam1.rect.width;
		height=Screen.height*cam1.rect.height;
	}else{
		Debug.Log("CAM1="+cam1);
	}
	if(LeftGUI!=null){
		LeftGUI.transform.localPosition=new Vector3(-ortho*width/height,scale1.y,scale1.z);
	}
	if(RightGUI!=null){
		RightGUI.transform.localPosition=new Vector3(ortho*width/height,scale2.y,scale2.z);
	}
	float scale;
	if(Globals.playersOnDevice==2){
		scale=1.5f;
		ScaleGUI(LeftGUI,"TOP",scale);
		ScaleGUI(RightGUI,"TOP",scale);
		ScaleGUI(LeftGUI,"BOTTOM",scale);
		ScaleGUI(RightGUI,"BOTTOM",scale);
	}
}

/// <summary>
/// Sets a uniform scale on the child named name and on its "_2" copy, skipping whichever is absent
/// or a null parent.
/// </summary>
public static void ScaleGUI(GameObject par,string name,float scale){
	if(par==null){
		return;
	}
	GameObject go=Globals.GetChild(par,name);
	GameObject go2=Globals.GetChild(par,name+"_2");
	if(go!=null){
		go.transform.localScale=Vector3.one*scale;
	}
	if(go2!=null){
		go2.transform.localScale=Vector3.one*scale;
	}
}

/// <summary>
/// Linear search of cars; -1 when the object is not a car.
/// </summary>
int GetCarNumber(GameObject car){
	for(int i=0;i<cars.Length;i++){
		if(car==cars[i]){
			return i;
		}
	}
	return -1;
}


/// <summary>
/// Destroys the object on every peer through Unity networking.
/// </summary>
void NetworkDestroy(GameObject go){
Debug.Log("DESTROY:"+go.name+" "+go.networkView.viewID);
Network.Destroy(go);
}

/// <summary>
/// Spawns at the origin in group 0; callers move the new object into place afterwards.
/// </summary>
GameObject NetworkInstantiate(GameObject go){
	return (GameObject)Network.Instantiate(go,Vector3.zero,Quaternion.identity,0);
}





/// <summary>
/// Handles a car touching a pickup or hazard. The car number comes from scanning the first six
/// cars, and an unknown object leaves it at -1, so nothing happens. Pickups (Diamond, Booster,
/// question mark) count only for human-driven cars that haven't finished, while hazards hit any
/// unfinished car.
/// </summary>
public void HitCollectable(GameObject collect,GameObject go){
int carNumber=-1;
int i;
for(i=0;i<6;i++){
	if(cars[i]==go){
		carNumber=i;
	}
}

Car carData=null;
if(carNumber>=0){
	carData=carsData[carNumber];
}
if(carNumber>=0&&carsData[carNumber].playerNumber>=0&&!carsData[carNumber].finished){
	// A Diamond gives 5 points and 0.1 more top speed, plays the coin sound everywhere and is
	// removed.
	if(collect.name=="Diamond"){
		carData.totalScore+=5;
		networkView.RPC("UpdateScore",RPCMode.All,carNumber,carData.totalScore);

		carData.topSpeed+=0.1f;
		networkView.RPC("Play3DSound",RPCMode.All,carNumber,"coin");

		NetworkDestroy(collect);
	}else if(collect.name=="Booster"){
		Vector3 v=go.rigidbody.velocity;
		Debug.Log(v);
		go.rigidbody.velocity=v.normalized*10;
		Debug.Log(go.rigidbody.velocity);
			carData.SetMode(Car.MODE.BOOST,5.0f);
	}else if(collect.name=="BoosterLoop"){
		Vector3 v=go.rigidbody.velocity;
		Debug.Log(v);
		go.rigidbody.velocity=v.normalized*100;
		Debug.Log(go.rigidbody.velocity);
			carData.SetMode(Car.MODE.BOOST,10.0f);
	}else if(collect.name=="questionmark"){   // item questionmark collector
Car.ITEMS current=carData.item;
// Draws again until the item differs from the current one, so a question mark always changes the
// item; Random.Range with ints excludes the upper bound, so the values are ROCKET to SPIKES.
while(carData.item==current){
		carData.item=(Car.ITEMS)(Random.Range((int)Car.ITEMS.ROCKET,(int)Car.ITEMS.SPIKES+1));  //BETWEEN ROCKET-SPIKES
}
networkView.RPC("ChangeItemIcon",RPCMode.All,carNumber,(int)carData.item);
		NetworkDestroy(collect);
	}
}

if(carNumber>=0&&!carsData[carNumber].finished){  // item holder
	// A rocket hit stops the car dead, spins it out for 2 seconds and leaves a networked explosion
	// where the rocket was.
	if(collect.name=="Rocket"){
		Debug.Log("****HIT ROCKET****");
		go.rigidbody.velocity=Vector3.zero;
		carsData[carNumber].SetMode(Car.MODE.SPINOUT,2.0f);
		GameObject explode=NetworkInstantiate(explosion);
		explode.transform.position=collect.transform.position;
		NetworkDestroy(collect);
	}else if(collect.name=="bananaskin"){
		go.rigidbody.velocity=Vector3.zero;
		carsData[carNumber].SetMode(Car.MODE.SPINOUT,2.0f);
		networkView.RPC("Play3DSound",RPCMode.All,carNumber,"braking");
		NetworkDestroy(collect);
	}else if(collect.name=="hammer" || collect.name=="Spikes"){
		
		int amount=Mathf.Min(carsData[carNumber].totalScore,25);
		carsData[carNumber].totalScore=Mathf.Max(carsData[carNumber].totalScore-25,0);
		// The owner is taken as the object two parents above the hit object, or three for Spikes,
		// and must match one of the first six cars.
		GameObject ownerOfItem=collect.transform.parent.parent.gameObject;
if(collect.name=="Spikes"){
		ownerOfItem=ownerOfItem.transform.parent.gameObject;
}
		Debug.Log("Owner Car="+ownerOfItem.name);
int ownerCarNumber=-1;
		for(int j=0;j<6;j++){  // find the cars and give' em HIS points!
			if(ownerOfItem==cars[j]){
				carsData[j].totalScore=carsData[j].totalScore+amount;
				ownerCarNumber=j;
			}
		}
		go.rigidbody.velocity=Vector3.zero;
		carsData[carNumber].SetMode(Car.MODE.SPINOUT,2.0f);
		networkView.RPC("Play3DSound",RPCMode.All,carNumber,"hammer");
		networkView.RPC("UpdateScore",RPCMode.All,ownerCarNumber,carsData[ownerCarNumber].totalScore);
		networkView.RPC("UpdateScore",RPCMode.All,carNumber,carsData[carNumber].totalScore);
	}
}
}

/// <summary>
/// Replaces the object with a networked explosion at its position.
/// </summary>
public void Explode(GameObject go){
	GameObject explode=NetworkInstantiate(explosion);
	explode.transform.position=go.transform.position;
	NetworkDestroy(go);
}


/// <summary>
/// Runs on every peer. Cars of local players play at full gain and other cars at half. The
/// explosion ignores gain, and an unknown name plays nothing.
/// </summary>
[RPC]
public void Play3DSound(int carNumber,string soundname){
	bool isViewingPlayer=(carNumber==YOUR_CAR||carNumber==YOUR_CAR2);
	float gain=isViewingPlayer?1.0f:0.50f;
	switch(soundname){
		case "hammer":
			cars[carNumber].audio.PlayOneShot(brakingSound,0.5f*gain);
		break;
		case "braking":
			cars[carNumber].audio.PlayOneShot(brakingSound,0.5f*gain);
		break;
		case "coin":
			cars[carNumber].audio.PlayOneShot(coinSound,1.0f*gain);
		break;
		case "swoosh":
			cars[carNumber].audio.PlayOneShot(swoosh,0.5f*gain);
		break;
		case "pop":
			cars[carNumber].audio.PlayOneShot(pop,1.0f*gain);
		break;
		case "explosion":
			cars[carNumber].audio.PlayOneShot(explosionSound,0.5f);
		break;
	}
}

/// <summary>
/// Runs on every peer. It first clears the visual item state (bubble parked and hidden, spikes
/// hidden), then shows the new item. Any item other than NONE starts a timer that FixedUpdate uses
/// to clear the item after timeOfWeapon seconds.
/// </summary>
[RPC]
public void ChangeItemIcon(int carNumber,int item2){
	bool isViewingPlayer=(carNumber==YOUR_CAR||carNumber==YOUR_CAR2);
	Car.ITEMS item=(Car.ITEMS)item2;
	
	if(item!=Car.ITEMS.NONE){
		carsData[carNumber].startTimeOfWeapon=Time.time;
		carsData[carNumber].timeOfWeapon=5; // 5 seconds of weapons
		Play3DSound(carNumber,"coin");
	}

	GameObject bubble=Globals.GetChild(cars[carNumber],"Bubble");
	bubble.GetComponent<Bubble>().ResetAnimation();
	bubble.SetActiveRecursively(false);

	bubble.transform.parent=null;  // why? to resolve conflict between turning off a collider and parent
	bubble.transform.parent=cars[carNumber].transform;
	SetCarCenterOfMass(cars[carNumber]);

	GameObject spikes=Globals.GetChild(carsData[carNumber].backwheels,"Spikes");
	spikes.SetActiveRecursively(false);

	// Only the HUD of the local player owning the car shows the matching icon; every other icon is
	// switched off.
	if(carNumber==YOUR_CAR){
		Debug.Log("CAR1");
		rocketIcon.SetActiveRecursively(item==Car.ITEMS.ROCKET);
		bananaIcon.SetActiveRecursively(item==Car.ITEMS.BANANA);
		hammerIcon.SetActiveRecursively(item==Car.ITEMS.HAMMER);
		spikeIcon.SetActiveRecursively(item==Car.ITEMS.SPIKES);
		bubbleIcon.SetActiveRecursively(item==Car.ITEMS.BUBBLE);
	}else if(carNumber==YOUR_CAR2){
		Debug.Log("CAR2");
		Get2(rocketIcon).SetActiveRecursively(item==Car.ITEMS.ROCKET);
		Get2(bananaIcon).SetActiveRecursively(item==Car.ITEMS.BANANA);
		Get2(hammerIcon).SetActiveRecursively(item==Car.ITEMS.HAMMER);
		Get2(spikeIcon).SetActiveRecursively(item==Car.ITEMS.SPIKES);
		Get2(bubbleIcon).SetActiveRecursively(item==Car.ITEMS.BUBBLE);
	}
	// A bubble expands and spikes show. The bubble animation is parked at its first frame with a
	// speed of 0 until it is fired.
	if(item==Car.ITEMS.BUBBLE){
		GameObject bubbled=Globals.GetChild(cars[carNumber],"Bubble");
		bubbled.SetActive(true);
		bubbled.animation.Stop();
		bubbled.animation["Bubble expand"].time=0.0f;
		bubbled.animation.Play("Bubble expand");
		bubbled.animation["Bubble expand"].normalizedSpeed=0;
	
		SetCarCenterOfMass(cars[carNumber]);
	}
	if(item==Car.ITEMS.SPIKES){
		spikes.SetActiveRecursively(true);
	}
}

/// <summary>
/// Each peer starts the mode timer from its own clock when the RPC arrives.
/// </summary>
[RPC]
public void SetModeOnAll(int m,float t){
	mode=(MODE)m;
	timeOfMode=t;
startTimeOfMode=Time.time;
}

/// <summary>
/// Sends the mode to all peers and also sets it locally at once.
/// </summary>
void SetMode(MODE m,float t){	
	networkView.RPC("SetModeOnAll",RPCMode.All,(int)m,t);
	mode=m;
	timeOfMode=t;
	startTimeOfMode=Time.time;
}
/// <summary>
/// Resets per-race HUD text and results, then loads the map.
/// </summary>
void SetupRace(){ // for one race within the round

	readableTexture=true;
	finishingOrder=new int[]{-1,-1,-1,-1,-1,-1,-1,-1};
	SetTextAll(countdownClock,"");
	SetTextAll(multiInfo,"");
	SetTextAll(completedText,"");
	LoadMap();
}

/// <summary>
/// Hides the previous map and restarts place numbering at 1 before setting up the next race.
/// </summary>
[RPC]
public void LoadNextRace(int RN,int MP){
	raceNumber=RN;
	mapNumber=MP;
	SetTextAll(WinText,"");
	SetTextAll(WinTime,"");
	thisMap.SetActiveRecursively(false);
	places=1;
	SetupRace();
}

/// <summary>
/// Puts a car that fell off back on its nearest waypoint at height 0.12, facing the next waypoint.
/// Atan2 measures from +x toward +z, while yaw counts from +z, hence 90-rot. A direction of (0,0,1)
/// gives rot 90 and yaw 0; (1,0,0) gives yaw 90.
/// </summary>
void BackOnPath(int carNumber){
int nearWP=carsData[carNumber].nearestWP;
	cars[carNumber].rigidbody.velocity=Vector3.zero;
	Vector3 pos=waypoints[nearWP];
	pos.y=0.12f;
	cars[carNumber].transform.position=pos;
	Vector3 dir=waypoints[(nearWP+1)%waypoints.Count]-waypoints[nearWP];
	float rot=Mathf.Atan2(dir.z,dir.x )*Mathf.Rad2Deg;
	cars[carNumber].transform.eulerAngles=new Vector3(0,90-rot,0);
}
/// <summary>
/// Each car i needs a child "Start"+i in the map. Cars are placed 0.5 below that marker with its
/// rotation and no motion, and the marker is then hidden.
/// </summary>
void SetCarPositions(){
	for(int i=0;i<cars.Length;i++){
		GameObject startObj=Globals.GetChild(thisMap,"Start"+i);
		cars[i].transform.position=new Vector3(startObj.transform.position.x,startObj.transform.position.y-0.5f,startObj.transform.position.z);
		cars[i].rigidbody.velocity=Vector3.zero;
		cars[i].rigidbody.angularVelocity=Vector3.zero;
		cars[i].transform.rotation=startObj.transform.rotation;
		SetCarCenterOfMass(cars[i]);

		startObj.active=false;
		MoveMapCar(cars[i],mapCars[i]);
if(YOUR_CAR2>=0){
	MoveMapCar(cars[i],Get2(mapCars[i]));
}
	}
	// The traffic light is placed 3 units ahead of and 0.8 above the first local car.
	trafficlight.transform.position=cars[YOUR_CAR].transform.position+cars[YOUR_CAR].transform.forward*3+cars[YOUR_CAR].transform.right*-0.5f*0+Vector3.up*0.4f*2;
}
/// <summary>
/// Resets per-race car state. totalScore is kept, so it adds up over the round.
/// </summary>
void SetCarData(){
	for(int i=0;i<cars.Length;i++){
		if(carsData[i]==null){
			carsData[i]=new Car();
		}
		
		// Cars start with nearestWP two from the end, so the first crossing of the line raises lap
		// from 0 to 1. A race of 3 laps therefore ends when lap reaches 4.
		carsData[i].nearestWP=waypoints.Count-2;
		carsData[i].nextWP=waypoints.Count-1;
		carsData[i].lap=0;
		carsData[i].finished=false;
		carsData[i].place=1000;
		carsData[i].closeToPath=Random.Range(0.25f,0.75f);
		carsData[i].topSpeed=maxSpeed;
		carsData[i].automateCar=false;
		GameObject childGameObject=Globals.GetChild(cars[i],"gokart");
		carsData[i].wheels=Globals.GetChild(childGameObject,"Wheels");
		carsData[i].backwheels=Globals.GetChild(childGameObject,"Back Wheels");
		carsData[i].driver=Globals.GetChild(cars[i],"driver");
		carsData[i].item=Car.ITEMS.NONE;
		carsData[i].timeOfWeapon=1000;
		carsData[i].playerNumber=Globals.animalToPlayer[i];
		// Computer cars (playerNumber -1) are given 25 points every race.
		if(carsData[i].playerNumber==-1){
			carsData[i].totalScore+=25;
		}
// The driving animation is frozen at its middle frame; animateDriver and animateDriver0 later set
// its time from the steering.
if(carsData[i].driver){
carsData[i].driver.animation.Play("driving");
carsData[i].driver.animation["driving"].normalizedTime=0.5f;
carsData[i].driver.animation["driving"].wrapMode=WrapMode.Once;
carsData[i].driver.animation["driving"].speed=0;
}
// Random phase for the computer car's side-to-side offset on the path (see MoveAICar).
float angle=Random.Range(0,Mathf.PI*2);
carsData[i].offsetAngle=angle;

		carsData[i].camera=Globals.GetChild(cars[i],"Camera");
		if(carsData[i].camera!=null){
			// Only the local players' car cameras stay active.
			if(i!=YOUR_CAR&&i!=YOUR_CAR2){
				carsData[i].camera.SetActiveRecursively(false);
			}else{
				carsData[i].camera.SetActiveRecursively(true);
			}
		}
	}
}

/// <summary>
/// Point at radius 0.4 on the horizontal plane at the given angle in radians.
/// </summary>
Vector3 offsetFromAngle(float angle){

	return new Vector3(Mathf.Cos(angle),0,Mathf.Sin(angle))*0.4f;
}

/// <summary>
/// Writes HUD text only for local cars, using the first or the "_2" GUI; text for other cars is
/// dropped.
/// </summary>
void SetText(int carNumber,GameObject go,string s){
	if(carNumber==YOUR_CAR){
		SetText0(go,s);
	}else if(carNumber==YOUR_CAR2){
		SetText0(Get2(go),s);
	}
}

/// <summary>
/// Writes the text on the first GUI and, with a second local player, on its copy as well.
/// </summary>
void SetTextAll(GameObject go,string s){
	SetText0(go,s);
	if(YOUR_CAR2>=0){
		SetText0(Get2(go),s);
	}
}

/// <summary>
/// Needs a TextMesh; a textshadow, when present, gets the same text.
/// </summary>
void SetText0(GameObject go,string s){
	go.GetComponent<TextMesh>().text=s;
	textshadow ts=go.GetComponent<textshadow>();
	if(ts!=null){
		ts.SetShadowText(s);
	}
}

/// <summary>
/// Reparents the scene's Terrain under the current map and scales its size and offset by the map's
/// x scale.
/// </summary>
void SetupTerrain(){
	GameObject terrain=GameObject.Find("Terrain");
	terrain.transform.parent=thisMap.transform;
	terrain.transform.localScale=terrain.transform.localScale*thisMap.transform.localScale.x;
	terrain.transform.localPosition=terrain.transform.localPosition*thisMap.transform.localScale.x;
}

/// <summary>
/// Finishes setting up a race once its map exists. Waypoints are built before SetCarData, which
/// reads their count, and car data comes before positions and item icons. The map's GameInfo is
/// needed, since later steps read it. The mode then becomes INTRO for 3 seconds.
/// </summary>
void MapLoaded(){
	if(mode==MODE.LOADING){
	SetupTerrain();
	ToggleCameras(true);
	}
	thisMap.SetActiveRecursively(true);
	gameinfo=thisMap.GetComponent<GameInfo>();
	ground=thisMap;
	if(gameinfo!=null){
		mapscale=gameinfo.mapScale;
		Debug.Log("RACENAME="+gameinfo.raceName);
		SetTextAll(multiInfo,"* "+Globals.T(gameinfo.raceName)+" *");
		for(int i=0;i<6;i++){
			shadows[i].active=gameinfo.hasShadows;
			shadows[i].transform.position=new Vector3(0,thisMap.transform.position.y+0.01f,0);
		}
		gameinfo.SetGroundMaterial();
	}

guideBezier=Globals.GetChild(thisMap,"Car Path Curve").GetComponent<Bezier>();
	if(gameinfo.mapMaterial!=null){
		guiMap.renderer.material=gameinfo.mapMaterial;
	}else{
		guiMap.renderer.material=thisMap.renderer.material;
	}
	if(YOUR_CAR2>=0){
		Get2(guiMap).renderer.material=guiMap.renderer.material;
	}
	// A reversed guide curve makes direction -1, and CreateWayPoints then reverses the waypoint
	// list.
	if(guideBezier.reverse){
		direction=-1;
	}else{
		direction=1;
	}
	groundTexture=(Texture2D)thisMap.renderer.material.GetTexture("_MainTex");
	CreateWayPoints();
	SetCarData();
	SetCarPositions();
	SetMode(MODE.INTRO,3.0f);
foreach(int v in YourCars){
	SetIntroCamera(v);
}
	SetTextAll(lapsText,Globals.T("Lap")+" 0/"+totalLaps);

	// Removes the previous race's networked items and pickups under collectHolder.
	foreach(Transform trans in collectHolder.transform){  // remove all networked objects
		NetworkDestroy(trans.gameObject);
	}

foreach(int v in YourCars){
	ChangeItemIcon(v,(int)carsData[v].item);
}
// Only the server sends everyone the carried-over scores.
if(isServer()){
	for(int i=0;i<6;i++){
		networkView.RPC("UpdateScore",RPCMode.All,i,carsData[i].totalScore);
	}

}
}


/// <summary>
/// The loading camera is always in the opposite state to the game and GUI cameras.
/// </summary>
void ToggleCameras(bool onoff){
	cam1.gameObject.active=onoff;
	if(cam2!=null){
		cam2.gameObject.active=onoff;
	}
	guiCamera.gameObject.active=onoff;
	if(guiCamera2!=null){
		guiCamera2.gameObject.active=onoff;
	}
	loadingCamera.gameObject.SetActiveRecursively(!onoff);
}


/// <summary>
/// An empty scene name means the map is already in this scene; otherwise LOADING lets Update load
/// its scene additively over the next frames.
/// </summary>
void LoadMap(){
	loadingFrames=0;
	thisMap=map[mapNumber];	

	if(mapScenes[mapNumber]!=string.Empty){
		mode=MODE.LOADING;
		ToggleCameras(false);
	}else{
		MapLoaded();
	}
}


void CreateWayPoints(){
	waypoints=guideBezier.GetPointList(wayPointSlices);
	if(direction==-1){
		waypoints.Reverse();
	}
}
/// <summary>
/// Rotates V about the y axis by angle radians. A positive angle turns +z toward +x: (0,0,1) at π/2
/// gives (1,0,0).
/// </summary>
Vector3 rotateAroundY(Vector3 V, float angle){
	return new Vector3(Mathf.Cos(angle)*V.x+Mathf.Sin(angle)*V.z,V.y,Mathf.Cos(angle)*V.z-Mathf.Sin(angle)*V.x);
}
/// <summary>
/// Maps the car's x and z to a pixel of a 1024-wide texture, taking the ground as 10 units times
/// its scale, centred on the origin and flipped on both axes. For example, x=0 gives 512 and
/// x=5*scale gives 0. The colour is packed as 0xRRGGBB and counts as road only if it is one of the
/// listed values. Without map colours or a readable texture, a car is never off road.
/// </summary>
bool isOffroad(GameObject car){
	int x=(int)((1-(car.transform.position.x/ground.transform.localScale.x/5+1)/2.0f)*1024);
	int z=(int)((1-(car.transform.position.z/ground.transform.localScale.z/5+1)/2.0f)*1024);
	
	bool isOffRoad=false;
	
	if(gameinfo.useMapColors&&readableTexture){
		try{
			Color c=groundTexture.GetPixel(x,z);
			int col0=(int)(c.r*255+0.5f);
			int col1=(int)(c.g*255+0.5f);
			int col2=(int)(c.b*255+0.5f);
			
			int col=col0<<16|col1<<8|col2;
			if(car==cars[YOUR_CAR]){
				colorCube.renderer.material.color=c;
			}
			isOffRoad=true;
			if(col==0x6C5353 || col==0x5F5F5F || col==0x2E2E2E||col==0xFFFFFF ||col==0x000000){
				isOffRoad=false;
			}
		}catch(System.Runtime.InteropServices.SEHException){
			readableTexture=false;
		}catch(UnityException){
			readableTexture=false;
		}
	}
	
	return isOffRoad;
}

/// <summary>
/// Restarts the score animation and sets the text on the owning local player's HUD; scores of other
/// cars don't show.
/// </summary>
[RPC]
public void UpdateScore(int carNumber,int theScore){
	if(carNumber==YOUR_CAR){
		scoreText.animation.Rewind();
		scoreText.animation.Play();
		SetText(carNumber,scoreText,""+theScore+" "+POINTS);
	}else if(carNumber==YOUR_CAR2){
		GameObject sc=Get2(scoreText);
		sc.animation.Rewind();
		sc.animation.Play();
		SetText(carNumber,sc,""+theScore+" "+POINTS);
	}
}


[RPC]
public void LoadLevel(string n){
Application.LoadLevel(n);
}

/// <summary>
/// Turns keyboard, accelerometer, touch and mouse input into steering (lf) and throttle
/// (lastforward), both in -1..1. The result is stored on the car and sent to the server, and fire
/// and jump are requested.
/// </summary>
void UpdateCarInputs(int carNumber,string HORIZONTAL,string VERTICAL, Rect viewRect,float flip,Camera guiCam){


float forward=Input.GetAxis(VERTICAL);
float leftright=Input.GetAxis(HORIZONTAL);

bool GFIRE=false;
bool GJUMP=false;
// Throttle builds up by 0.2 of the axis per frame. Holding forward from 0 gives 0.2, 0.4 and so
// on, up to 1 after five frames.
float lastforward=Mathf.Clamp(carsData[carNumber].lastforward+forward*0.2f,-1,1);

if(USE_ACCELEROMETER&&Globals.playersOnDevice==1){ // only iPhone and apple devices
	leftright+=Input.acceleration.x*3.0f;
}
float lf=leftright;
bool leftRightTouch=false;
bool fowardBackTouch=false;

foreach(Touch t in Input.touches){
	if(touchType[t.fingerId]==TOUCHTYPE.STEERING && touchCar[t.fingerId]==carNumber){
		leftRightTouch=true;
	}
	if(touchType[t.fingerId]==TOUCHTYPE.ACCELERATION && touchCar[t.fingerId]==carNumber){
		fowardBackTouch=true;
	}
}
if(Input.touchCount==0){
	leftRightTouch=Input.GetMouseButton(0) && mouseType==TOUCHTYPE.STEERING && carNumber==mouseCar;
	fowardBackTouch=Input.GetMouseButton(0) && mouseType==TOUCHTYPE.ACCELERATION && carNumber==mouseCar;
}
// When the steering key is released, the last steering value is kept and fades by 3% a frame (1.0,
// 0.97, 0.94...) unless a steering touch is held.
if(Mathf.Abs(leftright)<0.05f){ //key released
	lf=carsData[carNumber].lastleftright;
	if(!leftRightTouch){
		lf*=0.97f;
	}
}
// When the throttle key is released, the last throttle value is kept rather than dropping to 0.
if(Mathf.Abs(forward)<0.05f){ //key released
	lastforward=carsData[carNumber].lastforward;
}

foreach(Touch t in Input.touches){
	Vector2 v=t.position;
	// Mirrors the point through the centre of the view. With view (0,360,1280,360), a touch at
	// (100,400) becomes (1180,680).
	if(flip==-1){
		v=new Vector3(2*viewRect.x+viewRect.width-v.x,2*viewRect.y+viewRect.height-v.y);
	}
	if(t.phase==TouchPhase.Began && viewRect.Contains(v)){
		startTouch[t.fingerId]=v;
		touchCar[t.fingerId]=carNumber;
		// A press in the strip along the right edge, 0.3 of the view height wide and half the
		// height tall and centred vertically, controls throttle; anywhere else steers. On a full
		// 1280x720 view that strip is x 1064 to 1280 and y 180 to 540.
		if(new Rect(viewRect.width-viewRect.height*0.3f+viewRect.x,0.5f*viewRect.height-viewRect.height*0.5f/2.0f+viewRect.y,viewRect.height*0.3f,viewRect.height*0.5f).Contains(v)){  // forward backward
			touchType[t.fingerId]=TOUCHTYPE.ACCELERATION;
		}else{
			touchType[t.fingerId]=TOUCHTYPE.STEERING;
		}
		// A ray through the GUI camera checks whether the press landed on a fire or jump button of
		// either GUI.
		Ray ray=guiCam.ScreenPointToRay(v);
		RaycastHit hit;
		if(Physics.Raycast(ray,out hit)){
			GameObject go=hit.collider.gameObject;
			if(go.name=="FireButton" ||go.name=="FireButton_2"){
				GFIRE=true;
			}
			if(go.name=="JumpButton" ||go.name=="JumpButton_2"){
				GJUMP=true;
			}
		}
	}
	
	// Dragging sideways by a quarter of the view width adds 1 to steering, and dragging up by an
	// eighth of the height adds 1 to throttle. The start point moves each frame, so only new
	// movement counts.
	if(t.phase==TouchPhase.Moved&&touchCar[t.fingerId]==carNumber){
		if(touchType[t.fingerId]==TOUCHTYPE.STEERING){
			lf+=-(startTouch[t.fingerId]-v).x*1.0f/(viewRect.width/4.0f);
		}else if(touchType[t.fingerId]==TOUCHTYPE.ACCELERATION){
			lastforward+=-(startTouch[t.fingerId]-v).y*8/(viewRect.height);
		}
		
		startTouch[t.fingerId]=v;
	}
}
{
// With no touches, the mouse works like a single touch; mouseCar remembers which view the press
// began in.
Vector3 mousePos=Input.mousePosition;
if(flip==-1){
	mousePos=new Vector3(2*viewRect.x+viewRect.width-mousePos.x,2*viewRect.y+viewRect.height-mousePos.y,mousePos.z);
}
if(Input.touchCount==0 && Input.GetMouseButton(0)){
	if(Input.GetMouseButtonDown(0)){
		if(viewRect.Contains(mousePos)){
			startMouse=mousePos;
			mouseCar=carNumber;
			if(new Rect(viewRect.width-viewRect.height*0.3f+viewRect.x,0.5f*viewRect.height-viewRect.height*0.5f/2.0f+viewRect.y,viewRect.height*0.3f,viewRect.height*0.5f).Contains(startMouse)){  // forward backward
				mouseType=TOUCHTYPE.ACCELERATION;
			}else{
				mouseType=TOUCHTYPE.STEERING;
			}
			Ray ray=guiCam.ScreenPointToRay(mousePos);
			RaycastHit hit;
			if(Physics.Raycast(ray,out hit)){
				GameObject go=hit.collider.gameObject;
				if(go.name=="FireButton" ||go.name=="FireButton_2"){
					GFIRE=true;
				}
				if(go.name=="JumpButton" ||go.name=="JumpButton_2"){
					GJUMP=true;
				}
			}
		}
	}else if(mouseCar==carNumber){
		if(mouseType==TOUCHTYPE.STEERING){
			lf+=-(startMouse-mousePos).x*1.0f/(viewRect.width/4.0f);
		}else if(mouseType==TOUCHTYPE.ACCELERATION){
			lastforward+=-(startMouse-mousePos).y*8/(viewRect.height);
		}
		startMouse=mousePos;
	}
}
}

lf=Mathf.Max(-1,Mathf.Min(1,lf));
lastforward=Mathf.Max(-1,Mathf.Min(1,lastforward));
// A braking sound plays when throttle changes from forward to reverse.
if(carsData[carNumber].lastforward>0 && lastforward<0){
	audio.PlayOneShot(brakingSound,0.5f);
}
carsData[carNumber].lastleftright=lf;
carsData[carNumber].lastforward=lastforward;

// The server applies input directly; a client sends it to the server by RPC.
if(isServer()){
	SendInputs(carNumber,lf,lastforward);
}else{
	networkView.RPC("SendInputs",RPCMode.Server,carNumber,lf,lastforward);
}

if(carNumber==YOUR_CAR){
	if(Input.GetButtonDown("Fire2")){
		GFIRE=true;
	}
	if(Input.GetButtonDown("Jump")){
		GJUMP=true;
	}
}else if(carNumber==YOUR_CAR2){
	if(Input.GetButtonDown("Fire2_2")){
		GFIRE=true;
	}
	if(Input.GetButtonDown("Jump_2")){
		GJUMP=true;
	}
}


if(GFIRE){
	if(isServer()){
		Fire(carNumber);
	}else{
		networkView.RPC("Fire",RPCMode.Server,carNumber);
	}
}
if(GJUMP){
	if(isServer()){
		Jump(carNumber);
	}else{
		networkView.RPC("Jump",RPCMode.Server,carNumber);
	}
}
}


/// <summary>
/// Eases the elapsed fraction of the mode with the smoothstep curve p²(3-2p), so the intro camera
/// swings from 180 to 360 degrees. Halfway through gives 270.
/// </summary>
float GetIntroAngle(){
	float dt=Time.time-startTimeOfMode;	
	float percent=dt/timeOfMode;
	percent=percent*percent*(3-2*percent);
	float angle=(180.0f+percent*180.0f);
	return angle;
}

void SetIntroCamera(int carNumber){
	float angle=GetIntroAngle();
	carsData[carNumber].camera.transform.localEulerAngles=new Vector3(10,angle,0);
	if(carNumber==YOUR_CAR){
		MoveBackgroundToAngle(background,cars[carNumber].transform.eulerAngles.y+angle);
	}
	if(carNumber==YOUR_CAR2){
		MoveBackgroundToAngle(background2,cars[carNumber].transform.eulerAngles.y+angle);
	}
}

/// <summary>
/// A full turn of the camera scrolls the background texture 6 widths; 90 degrees gives an offset of
/// 1.5.
/// </summary>
void MoveBackgroundToAngle(GameObject background,float angle){
	background.renderer.material.mainTextureOffset=new Vector2(6.0f*angle/360.0f,0);
}

/// <summary>
/// Formats seconds as m:s:hh, with the minutes left out when zero. For example, 75.25 gives
/// "1:15:25".
/// </summary>
string formatTime(float tt){
	int m=(int)(Mathf.Floor(tt/60));
	int s=(int)(Mathf.Floor(tt));
	int ss=(int)(Mathf.Floor((tt-s)*100));
	s=s-60*m;
	string ms=m>0?(m+":"):"";
	string sss;
if(ss==0){
	sss="00";
}else if(ss<10){
	 sss=""+"0"+ss;
}else{
	 sss=""+ss+"";
}
	
	return ms+s+":"+sss;
}

/// <summary>
/// The first player is never flipped; the second uses the flipped setting for OPPOSITE mode.
/// </summary>
void UpdateInputs(){
	UpdateCarInputs(YOUR_CAR,"Horizontal","Vertical",ViewRect(cam1),1,guiCamera);
	if(YOUR_CAR2>=0){
		UpdateCarInputs(YOUR_CAR2,"Horizontal2","Vertical2",ViewRect(cam2),flipped,guiCamera2);
	}
}

/// <summary>
/// Finds the second player's copy of a GUI object; when none is registered, the object itself is
/// returned.
/// </summary>
GameObject Get2(GameObject GO){
	string key=GO.name+"_2";
	GameObject val;
	if(quickMap.TryGetValue(key,out val)){
		return val;
	}
	Debug.Log("*****Couldn't find:"+key);
	return GO;
}

[RPC]
public void SetPositionText(int carNumber,string s){
	SetText(carNumber,positionText,s);	
}

/// <summary>
/// The needle angle is 225 + 3 degrees per km/h, so 30 km/h gives 315.
/// </summary>
[RPC]
public void SetSpeedometer(int carNumber,int speed){
	SetText(carNumber,speedText,""+speed+KPH);
	if(carNumber==YOUR_CAR){
		speedhand.transform.localEulerAngles=new Vector3(0,225+3*speed,0);
	}
	if(carNumber==YOUR_CAR2){
		Get2(speedhand).transform.localEulerAngles=new Vector3(0,225+3*speed,0);
	}
}
/// <summary>
/// In LOADING, frame 1 returns, frame 2 starts the additive load and returns, and frame 3 calls
/// MapLoaded, which changes the mode so loading ends.
/// </summary>
void Update(){
	if(mode==MODE.LOADING){
		loadingFrames++;
		if(loadingFrames==2){
			Application.LoadLevelAdditive(mapScenes[mapNumber]);
			return;
		}else if(loadingFrames>=3){
			MapLoaded();
		}else{
			return;
		}
	}
	// During the intro the traffic lights follow each local car. In RACE they rise 0.025 units a
	// frame, out of view.
	if(mode==MODE.INTRO){
		trafficlight.transform.position=cars[YOUR_CAR].transform.position+cars[YOUR_CAR].transform.forward*3+cars[YOUR_CAR].transform.right*-0.5f*0+Vector3.up*0.4f*2;
		if(YOUR_CAR2>=0){
			trafficlight2.transform.position=cars[YOUR_CAR2].transform.position+cars[YOUR_CAR2].transform.forward*3+cars[YOUR_CAR2].transform.right*-0.5f*0+Vector3.up*0.4f*2;
		}
	}

	trafficlight.transform.localEulerAngles=new Vector3(0,cars[YOUR_CAR].transform.localEulerAngles.y,0);
	if(YOUR_CAR2>=0){
		trafficlight2.transform.localEulerAngles=
			new Vector3(0,cars[YOUR_CAR2].transform.localEulerAngles.y,0);
	}
	if(mode==MODE.RACE){
		trafficlight.transform.Translate(new Vector3(0,0.025f,0));
		trafficlight2.transform.Translate(new Vector3(0,0.025f,0));
	}
	AlignGUI(cam1,LeftGUI,RightGUI);
	if(cam2!=null){
		AlignGUI(cam2,Get2(LeftGUI),Get2(RightGUI));
	}

	// Input is read only while racing or while runners-up finish.
	if(mode==MODE.RACE||mode==MODE.RUNNERS_UP){
		UpdateInputs();
	}
	// Shows whole seconds left. With 30 s and 0.3 s elapsed it shows 30; with 29.5 s elapsed it
	// shows 1.
	if(mode==MODE.RUNNERS_UP){
		string s=""+(int)(timeOfMode-Mathf.Floor(Time.time-startTimeOfMode)+0.9f);
		SetTextAll(countdownClock,s);
	}
foreach(int v in YourCars){
	if(!carsData[v].finished&&mode!=MODE.INTRO && mode!=MODE.COUNTDOWN){
		float T=Time.time-startTime;
		SetText(v,clockText,formatTime(T));
	}
}
	// Escape, Back or Start sends every peer back to the ChooseRace scene.
	if(Input.GetKeyDown(KeyCode.Escape)||Input.GetButtonDown("Back")||Input.GetButtonDown("Start")){
		networkView.RPC("LoadLevel",RPCMode.All,"ChooseRace");
	}

	GameObject car1=cars[YOUR_CAR];
	GameObject car2=YOUR_CAR2<0?null:cars[YOUR_CAR2];



// The cross product with up has the length of the horizontal velocity. A velocity of (3,0,4) gives
// 5, shown as 50. Every peer broadcasts speed and place for all six cars each frame.
for(int i=0;i<6;i++){
	Vector3 v=Vector3.Cross(cars[i].rigidbody.velocity,Vector3.up);
	int speed=(int)(Mathf.Floor(v.magnitude*10+0.5f)/1.0f)*1;

	int order=GetOrder(i);
networkView.RPC("SetSpeedometer",RPCMode.All,i,speed);
networkView.RPC("SetPositionText",RPCMode.All,i,orderText[order]);
}
MoveBackgroundToAngle(background,carsData[YOUR_CAR].camera.transform.eulerAngles.y);
if(YOUR_CAR2>=0){
	MoveBackgroundToAngle(background2,carsData[YOUR_CAR2].camera.transform.eulerAngles.y);
}
	if(mode==MODE.COUNTDOWN){
		ChangeTrafficLights(trafficlight);
		ChangeTrafficLights(trafficlight2);

	}
	// Modes move on only after their time runs out: INTRO to COUNTDOWN to RACE, and RUNNERS_UP to
	// END to the next race, which only the host or a single device starts; a client waits for it.
	// The race clock starts at the moment COUNTDOWN gives way to RACE.
	if(timeOfMode!=0&&Time.time-startTimeOfMode>timeOfMode){
		// The switch from COUNTDOWN to RACE is set locally, without an RPC, so each peer makes it
		// when its own countdown runs out.
		if(mode==MODE.END&&!isClient){ // summary is over
			GotoNextLevel();
		}else if(mode==MODE.COUNTDOWN){
				mode=MODE.RACE;
				startTime=Time.time;
				cheer.audio.Stop();
				music.audio.Play();
				audio.PlayOneShot(brakingSound,0.5f);
		}else if(mode==MODE.RUNNERS_UP){ // finish up the race and show summary
			// When the runners-up time runs out, the race goes to a 2-second END, and cars still
			// driving are given the remaining places.
			SetTextAll(countdownClock,"");
			SetMode(MODE.END,2.0f);
			CalcFinalScores();
		}else if(mode==MODE.INTRO){
			SetMode(MODE.COUNTDOWN,3.0f);
		}
	}
	
	// Shadows follow their car 0.15 units ahead of its centre, keeping their own height set in
	// MapLoaded.
	for(int i=0;i<6;i++){
		Vector3 offsetV=0.15f*cars[i].transform.forward;offsetV.y=0;
		shadows[i].transform.position=new Vector3(cars[i].transform.position.x,shadows[i].transform.position.y,cars[i].transform.position.z)+offsetV;
		shadows[i].transform.rotation=cars[i].transform.rotation;
		}
	
	// The gear stick tilts 20 degrees per unit of throttle from -90, so full throttle shows -70.
	float stick=Vector3.Dot(car1.rigidbody.velocity,car1.transform.forward)*4.0f;
	if(!carsData[YOUR_CAR].finished){
		geerStick.transform.localEulerAngles=new Vector3(-90.0f+stick*0+carsData[YOUR_CAR].lastforward*20.0f,0,0);
	}
	if(YOUR_CAR2>=0 && !carsData[YOUR_CAR2].finished){
		Get2(geerStick).transform.localEulerAngles=new Vector3(-90.0f+stick*0+carsData[YOUR_CAR2].lastforward*20.0f,0,0);
	}
	
	foreach(int v in YourCars){
		AdjustCamera(0,cars[v],v);
	}
	
}

/// <summary>
/// Lights go by elapsed fraction of the countdown: red only up to 0.66, red and orange up to 1,
/// then green. With 3 seconds, orange appears at 1.98 s. Only the first light plays sounds, once
/// per change.
/// </summary>
void ChangeTrafficLights(GameObject T){
	GameObject t1=Globals.GetChild(T,"Light1");
	GameObject t2=Globals.GetChild(T,"Light2");
	GameObject t3=Globals.GetChild(T,"Light3");
	float dt=Time.time-startTimeOfMode;
	int col=0;
	if(dt/timeOfMode>=1){
		t1.renderer.material.color=Color.gray;
		t2.renderer.material.color=Color.gray;
		t3.renderer.material.color=Color.green;
		col=3;
	}else if(dt/timeOfMode>=0.66f){
		t1.renderer.material.color=Color.red;
		t2.renderer.material.color=new Color(1.0f,0.33f,0,1);
		t3.renderer.material.color=Color.gray;
		col=2;
	}else{
		t1.renderer.material.color=Color.red;
		t2.renderer.material.color=Color.gray;
		t3.renderer.material.color=Color.gray;
		col=1;
		SetTextAll(multiInfo,"");
	}
	if(T==trafficlight){
		if(col!=lastcolor){
			if(col==3){
				audio.PlayOneShot(goSound);
			}else if(col==2 || col==1){
				audio.PlayOneShot(readySound1);
			}
		}
		lastcolor=col;
	}
}

/// <summary>
/// Jumps only if the ground is within 0.12 units straight below the car; Vector2.up becomes the 3D
/// up vector.
/// </summary>
[RPC]
void Jump(int carNumber){
	Debug.Log("JUMP "+Time.time);
	if(carNumber>=0 && carNumber<cars.Length){
		RaycastHit hit;
		Ray ray=new Ray(cars[carNumber].transform.position,cars[carNumber].transform.up*-1);
		if(Physics.Raycast(ray,out hit)){
			if(hit.distance<0.12f){
				cars[carNumber].rigidbody.AddForce(Vector2.up*150);
			}else{
				Debug.Log("NO JUMP:"+hit.collider.gameObject.name+"  "+hit.distance);
			}
		}
	}

}

/// <summary>
/// Runs on the server. A weapon can be fired again only after timeUntilNext seconds since the last
/// one: 0.2 for rockets and bananas, 2 for the bubble and 0.8 for the hammer. Firing doesn't clear
/// the item, which goes when its timer in FixedUpdate runs out or when Pop clears it.
/// </summary>
[RPC]
void Fire(int carNumber){
		if(carNumber<0 || carNumber>=cars.Length || carNumber>=carsData.Length || carsData[carNumber]==null){
			return;
		}
		GameObject car=cars[carNumber];
		Car carData=carsData[carNumber];
		if(Time.time-carsData[carNumber].timeOfLastWeapon>=carsData[carNumber].timeUntilNext){
		if(carData.item==Car.ITEMS.ROCKET){
			
			// The rocket starts 1 unit ahead and 0.1 up, and is pushed forward with a force of 600
			// times its mass.
			GameObject rocketbody=NetworkInstantiate(rocket);
			rocketbody.transform.parent=collectHolder.transform;
			rocketbody.name="Rocket";
			rocketbody.transform.rotation=car.transform.rotation;
		rocketbody.transform.position=car.transform.position+car.transform.forward+Vector3.up*0.1f;
			rocketbody.rigidbody.AddForce(car.transform.forward*rocketbody.rigidbody.mass*600);
			rocketbody.rigidbody.AddTorque(car.transform.forward*rocketbody.rigidbody.mass*100);
			
			carsData[carNumber].timeOfLastWeapon=Time.time; // time of last weapon
			carsData[carNumber].timeUntilNext=0.2f;
			
			networkView.RPC("Play3DSound",RPCMode.All,carNumber,"swoosh");
			
		}else if(carData.item==Car.ITEMS.BANANA){
			GameObject banan=NetworkInstantiate(banana);
			banan.transform.parent=collectHolder.transform;
			banan.name="bananaskin";
				banan.transform.position=car.transform.position+car.transform.forward*-0.5f;
				banan.transform.eulerAngles=new Vector3(-90,0,0);
			carsData[carNumber].timeOfLastWeapon=Time.time; // time of last weapon
			carsData[carNumber].timeUntilNext=0.2f;
		}else if(carData.item==Car.ITEMS.BUBBLE){
			Globals.GetChild(cars[carNumber],"Bubble").GetComponent<Bubble>().Expand(carNumber);
			
			carsData[carNumber].timeOfLastWeapon=Time.time; // time of last weapon
			carsData[carNumber].timeUntilNext=2.0f;
		}else if(carData.item==Car.ITEMS.HAMMER){
			int nearestPlayer=FindNearestPlayerTo(carNumber);
			int Rot=0;
			
			// When the nearest other car is on this car's right, or exactly level, the hammer is
			// turned 180 degrees to swing to that side.
			if(Vector3.Dot(cars[carNumber].transform.right,cars[carNumber].transform.position-cars[nearestPlayer].transform.position)<=0){
				Rot=180;
			}
			networkView.RPC("StartHammer",RPCMode.All,carNumber,Rot);
			carsData[carNumber].timeOfLastWeapon=Time.time; // time of last weapon
			carsData[carNumber].timeUntilNext=0.8f;
		}

		}											

}

/// <summary>
/// A popped bubble plays its sound and clears the car's item on every peer.
/// </summary>
public void Pop(GameObject bubble,int carNumber){
Debug.Log("*****POP*****");
	networkView.RPC("Play3DSound",RPCMode.All,carNumber,"pop");
carsData[carNumber].item=Car.ITEMS.NONE;
networkView.RPC("ChangeItemIcon",RPCMode.All,carNumber,(int)Car.ITEMS.NONE);
}


/// <summary>
/// Puts the centre of mass 0.2 forward at zero height; it is reapplied after child colliders change
/// and on every race step.
/// </summary>
void SetCarCenterOfMass(GameObject go){
	go.rigidbody.centerOfMass=(new Vector3(0,0,0.2f));
}

/// <summary>
/// Runs on every peer, each making its own non-networked hammer under the car: 1 unit ahead, 0.1
/// up, at half size, turned by rot degrees.
/// </summary>
[RPC]
public void StartHammer(int carNumber,int rot){
    GameObject collector=(GameObject)Instantiate(hammer);
			collector.transform.parent=collectHolder.transform;
			collector.name="hammer";
collector.transform.parent=cars[carNumber].transform;
collector.transform.localScale=Vector3.one*0.5f;
collector.transform.localPosition=new Vector3(0,0.1f,1);				
collector.transform.localRotation=Quaternion.identity;
collector.transform.RotateAroundLocal(Vector3.up,rot*Mathf.Deg2Rad);

Play3DSound(carNumber,"swoosh");
}
/// <summary>
/// Uses squared distance among the first six cars. Ties keep the lower car number, and 0 is
/// returned when no other car is closer.
/// </summary>
int FindNearestPlayerTo(int playerNumber){
	int nearestPlayer=0;
	float dist=1e10f;
	for(int i=0;i<6;i++){
		if(i!=playerNumber){
			float d=(cars[i].transform.position-cars[playerNumber].transform.position).sqrMagnitude;
			if(d<dist){
				dist=d;
				nearestPlayer=i;
			}
		}
	}
	return nearestPlayer;
}

/// <summary>
/// Runs at most once per race, since it sets places to 100. Cars that haven't finished get the
/// remaining places in current running order. For example, after two finishers (places=3), the best
/// unfinished car gets 3rd and 500 points.
/// </summary>
void CalcFinalScores(){
	if(places>=100){
		return;
	}
	GetOrders();
	int j=0;
	
	for(int i=places-1;i<6;i++){
		bool found=false;
		int carNumber=-1;
		while(!found && j<6){
			int car=carOrder[j];
			j++;
			if(car!=-1 && !carsData[car].finished){
				found=true;
				carNumber=car;
			}
		}
		if(found){
			finishingOrder[i]=carNumber;
			carsData[carNumber].totalScore+=scorePoints[i];
			Debug.Log("Car "+Globals.animalNames[carNumber]+" "+(i+1)+"th place... score "+scorePoints[i]);
			networkView.RPC("setFinishText",RPCMode.All,carNumber,(i+1),false);
		}
	}
	places=100;
}		

/// <summary>
/// Runs on a host or single device. It either broadcasts the next race of the map set or, after the
/// last race, ranks all six cars by total score (highest first) into Globals.scoreOrder and sends
/// everyone to the Podium scene.
/// </summary>
void GotoNextLevel(){
	// check here if end of our set of levels
	CalcFinalScores();
	if(raceNumber<Globals.mapSet.Length-1){
		raceNumber++;
		mapNumber=Globals.mapSet[raceNumber];
		networkView.RPC("LoadNextRace",RPCMode.All,raceNumber,mapNumber);
	}else{
	Globals.scoreOrder.Clear();
	for(int i=0;i<6;i++){
		Globals.scoreOrder.Add(new ScoreOrder(carsData[i].totalScore,i));
	}
	Globals.scoreOrder.Sort(delegate (ScoreOrder A,ScoreOrder B){
		return B.score-A.score;
	});
	for(int i=0;i<6;i++){
	Debug.Log(Globals.scoreOrder[i].carNumber+"  "+Globals.scoreOrder[i].score);
	}
		networkView.RPC("LoadLevel",RPCMode.All,"Podium");
	}
}

/// <summary>
/// Steering may change by at most 3 per second since the last message. After 0.1 s, for example, it
/// stays within ±0.3 of the previous value. Throttle is taken as sent.
/// </summary>
[RPC]
public void SendInputs(int playerNumber,float hAxis,float vAxis){
	if(playerNumber<0 || playerNumber>=inputs.Length || inputs[playerNumber]==null){
		return;
	}
	float dt=(Time.time-inputs[playerNumber].lastTime)*3.0f;
	inputs[playerNumber].hAxis=Mathf.Clamp(hAxis,inputs[playerNumber].hAxis-dt,inputs[playerNumber].hAxis+dt);
	inputs[playerNumber].vAxis=vAxis;
	inputs[playerNumber].lastTime=Time.time;
}

/// <summary>
/// Loading skips physics, and the intro and countdown stop horizontal motion while gravity still
/// works. In the race modes, only a host or single device works out order, modes, item expiry and
/// car motion. Every peer updates the minimap and the first local car's waypoint.
/// </summary>
void FixedUpdate(){
	if(mode==MODE.LOADING){
		return;
	}
	
	if(mode==MODE.INTRO || mode==MODE.COUNTDOWN){
for(int i=0;i<cars.Length;i++){
		Vector3 v=cars[i].rigidbody.velocity;
		v.x=0;v.z=0;
		cars[i].rigidbody.velocity=v;
		cars[i].rigidbody.angularVelocity=Vector3.zero;
		}
	}
	
	if(mode==MODE.RACE || mode==MODE.END || mode==MODE.RUNNERS_UP){
		if(!isClient){
			GetOrders();
			// fastestHuman is the best-placed human car and slowestHuman the worst, taken from
			// carOrder.
			bool FIRST=false;
			for(int i=0;i<6;i++){
				int c=carOrder[i];
				if(c>=0){
					if(carsData[c].playerNumber!=-1){
						if(!FIRST){
							fastestHuman=c;
							FIRST=true;
						}
						slowestHuman=c;
					}
				}else{
					Debug.Log("ORDER ERROR:"+(i+1)+"th="+c);
				}
			}

			for(int i=0;i<cars.Length;i++){
				SetCarCenterOfMass(cars[i]);
				carsData[i].CheckMode();
				float dt=Time.time-carsData[i].startTimeOfWeapon;
				// The item ends after timeOfWeapon seconds (5, set in ChangeItemIcon) and every
				// peer is told to clear its icon.
				if(carsData[i].item!=Car.ITEMS.NONE && dt/carsData[i].timeOfWeapon>=1){
					carsData[i].item=Car.ITEMS.NONE;
					networkView.RPC("ChangeItemIcon",RPCMode.All,i,(int)carsData[i].item);
				}
				if(carsData[i].playerNumber==-1){  // NOT HUMAN
					MoveAICar(cars[i],i);						
				}else{
					// Local cars that have finished are driven by the AI, since setFinishText sets
					// automateCar.
					if(i==YOUR_CAR && carsData[YOUR_CAR].automateCar){
						MoveAICar(cars[YOUR_CAR],YOUR_CAR);
						
					}else if(i==YOUR_CAR2 && carsData[YOUR_CAR2].automateCar){
						MoveAICar(cars[YOUR_CAR2],YOUR_CAR2);
					}else{
						MoveCar(i,inputs[i].vAxis,inputs[i].hAxis);
						FindNearestWaypoint(i);
					}
				}
				if(cars[i].transform.position.y<gameinfo.resetHeight){
					BackOnPath(i);
				}
			}
		}
		
		for(int i=0;i<cars.Length;i++){
			if(mapCars[i]!=null){
				MoveMapCar(cars[i],mapCars[i]);
				if(YOUR_CAR2>=0){
					MoveMapCar(cars[i],Get2(mapCars[i]));
				}
			}
		}
FindNearestWaypoint(YOUR_CAR);

}
}

/// <summary>
/// Places a minimap marker at world x,z times mapscale*0.035. Local cars are drawn at depth -4 and
/// others at -2, and the marker's x scale is negated while the car moves toward -x.
/// </summary>
void MoveMapCar(GameObject car,GameObject mapcar){
	bool P1=car==cars[YOUR_CAR] || (YOUR_CAR2>=0 && car==cars[YOUR_CAR2]);
	mapcar.transform.localPosition=new Vector3(car.transform.position.x*mapscale*0.035f,
	                                           car.transform.position.z*mapscale*0.035f,(P1?-4:-2));
	if(Vector3.Dot(car.rigidbody.velocity,Vector3.left)>0){
		mapcar.transform.localScale=new Vector3(-0.5f,0.5f,6.5f);
	}else{
		mapcar.transform.localScale=new Vector3(0.5f,0.5f,6.5f);
	}
}

/// <summary>
/// Arcade handling: vertical speed is set aside, and the horizontal velocity is snapped onto the
/// car's forward or backward axis. Throttle, coasting, steering drag and the speed cap are applied,
/// then the velocity and body are turned together, and the vertical speed is restored at the end.
/// </summary>
void MoveCar(int carNumber,float forward,float leftright){  // player control
	float tleftright=leftright;
	GameObject car=cars[carNumber];
	
	car.rigidbody.angularVelocity=Vector3.zero;
	float tmpY=car.rigidbody.velocity.y;
	car.rigidbody.velocity=new Vector3(car.rigidbody.velocity.x,0,car.rigidbody.velocity.z);
	if(car.rigidbody.velocity.magnitude>0){
	if(Vector3.Dot(car.rigidbody.velocity,car.transform.forward)>0){
		car.rigidbody.velocity=car.rigidbody.velocity.magnitude*car.transform.forward;
	}else{
		car.rigidbody.velocity=(-1.0f)*car.rigidbody.velocity.magnitude*car.transform.forward;
	}
	}
	

	// limit rotation of car
	Vector3 eAngles=car.transform.localEulerAngles;
	float maxRot=50.0f;	
	// Pitch and roll angles (0 to 360) are brought into -180..180 and clamped to ±50. For example,
	// 350 stays -10, while 300 becomes -60 and then -50.
	car.transform.localEulerAngles=new Vector3(Mathf.Clamp(eAngles.x>180?eAngles.x-360: (eAngles.x<-180?eAngles.x+360:eAngles.x),-maxRot,maxRot),eAngles.y,Mathf.Clamp(eAngles.z>180?eAngles.z-360: (eAngles.z<-180?eAngles.z+360:eAngles.z),-maxRot,maxRot));
	
	bool backwards=Vector3.Dot(car.transform.forward,car.rigidbody.velocity)<0;
	float mult=1;
	// Throttle against the direction of travel, as in braking or reversing, acts twice as
	// strongly: -1 while moving forward removes 0.2 per step.
	if(forward<0 && !backwards || forward>0 && backwards!=false){ // faster brake or back ward accel
		mult=2.0f;
	}
	// Steering is mirrored when going backwards.
	if(backwards){
		leftright*=-1;
	}
	car.rigidbody.velocity=(car.rigidbody.velocity+car.transform.forward*acceleration*forward*mult);
	if(forward==0.0f){
		car.rigidbody.velocity=car.rigidbody.velocity*friction;
	}
	// Steering bleeds speed by a factor of 1-0.01*steer², so full lock gives 0.99 per step.
	car.rigidbody.velocity=car.rigidbody.velocity*(1-leftright*leftright*0.01f);
	Vector3 velcy=car.rigidbody.velocity;
	float speed=car.rigidbody.velocity.magnitude;
	float topSpeed=carsData[carNumber].topSpeed;
	if(carsData[carNumber].mode==Car.MODE.BOOST){
		topSpeed=boostSpeed;
	}
	bool isOffRoad=isOffroad(car);

	// On road the speed is cut to the cap at once. Off road, speeds over offRoadSpeed lose 3% per
	// step instead.
	if(speed!=0){
		if(!isOffRoad){
		if(speed>topSpeed){
			car.rigidbody.velocity=velcy.normalized*topSpeed;
			velcy=car.rigidbody.velocity;
		}
	}else{  // ISOFF ROAD
		if(speed>offRoadSpeed){
			car.rigidbody.velocity=car.rigidbody.velocity*0.97f;
			velcy=car.rigidbody.velocity;
		}
		}
	}
	speed=car.rigidbody.velocity.magnitude;
	// The turn is turn*speed*steering radians per step. At speed 6 and full lock that is 0.036
	// rad, about 2 degrees.
	car.rigidbody.velocity=rotateAroundY(velcy,turn*speed*leftright);
	// While spun out, the body turns 0.4*lesser² radians per step, where lesser falls from 1 to 0
	// over the spin time.
	if(carsData[carNumber].mode==Car.MODE.SPINOUT){
		float lesser=1.0f-(Time.time-carsData[carNumber].startTimeOfMode)/carsData[carNumber].timeOfMode;
		car.transform.RotateAround(Vector3.up,0.4f*lesser*lesser);
	}else{
		car.transform.RotateAround(Vector3.up,turn*speed*leftright);
	}
	

	car.rigidbody.velocity=new Vector3(car.rigidbody.velocity.x,tmpY,car.rigidbody.velocity.z);	
	
	// Back wheels roll by 0.1*speed per step, reversed when going backwards; front wheels turn 15
	// degrees per unit of steering around their 90-degree rest angle.
	carsData[carNumber].backwheels.transform.RotateAroundLocal(Vector3.forward,backwards?-speed*0.1f:speed*0.1f);
	// Rotate the wheels
	carsData[carNumber].wheels.transform.localEulerAngles=new Vector3(0,tleftright*wheelAngle+90,0);
	
	animateDriver0(carsData[carNumber].driver,tleftright);
}

/// <summary>
/// The passed camAngle is replaced. The camera swings hAxis*1.5*speed degrees into turns (full lock
/// at speed 6 gives 9), or follows the intro sweep. Its pitch and roll cancel the car's tilt, and
/// it is reset to zero first so the rotations don't pile up.
/// </summary>
void AdjustCamera(float camAngle,GameObject car,int carNumber){
	float radius;
	float xAngle,zAngle;
	
	Vector3 vel=car.rigidbody.velocity;
	radius=vel.magnitude;
	camAngle=inputs[carNumber].hAxis*wheelAngle*0.1f*radius;
	if(mode==MODE.INTRO){
		camAngle=GetIntroAngle();
	}
	Vector3 eAngles=car.transform.localEulerAngles;
	xAngle=eAngles.x;
	zAngle=car.transform.localEulerAngles.z;
	carsData[carNumber].camera.transform.localEulerAngles=new Vector3(0,0,0);  // back to 0
	carsData[carNumber].camera.transform.localEulerAngles=new Vector3(10-xAngle,0,0);
	carsData[carNumber].camera.transform.RotateAroundLocal(Vector3.up,-camAngle*Mathf.Deg2Rad);
	carsData[carNumber].camera.transform.RotateAroundLocal(Vector3.forward,-zAngle*Mathf.Deg2Rad);
}
/// <summary>
/// Counts human cars among the first six that haven't finished.
/// </summary>
int numberOfPlayersLeft(){
	int howMany=0;
	for(int i=0;i<6;i++){
		if(carsData[i].playerNumber!=-1 && !carsData[i].finished){
			howMany++;
		}
	}
	return howMany;
}

/// <summary>
/// Looks for the nearest waypoint within 10 either side of the last one, wrapping around. Passing
/// the end raises the lap; with 60 waypoints, nearestWP 58 and the best at +3, the sum 61 is at
/// least 60, so lap goes up and the new nearest is 1. Going back past index 0 lowers it. Progress,
/// wrong-way and off-path messages start once lap is above 0.
/// </summary>
void FindNearestWaypoint(int carNumber){
	GameObject car=cars[carNumber];
	float dist=100000000.0f;
	int nearWP=-1;
	int Pdiff=-10;
	int nearestWP=carsData[carNumber].nearestWP;
	for(int i=-10;i<= 10;i++){
		
		int P=(nearestWP+i+waypoints.Count)%waypoints.Count;
		float d=(car.transform.position-waypoints[P]).magnitude;
		if(d<dist){
			nearWP=P;
			Pdiff=i;
			dist=d;
		}
	}
	if(nearestWP+Pdiff>=waypoints.Count && !carsData[carNumber].finished){
		carsData[carNumber].lap++;
		string s=Globals.T("Lap")+" "+carsData[carNumber].lap+"/"+totalLaps;
		if(totalLaps<carsData[carNumber].lap){
			s=FINISHED;
		}
		SetText(carNumber,lapsText,s);
		Debug.Log("New Lap!");
		
	}else if(nearestWP+Pdiff<0 && !carsData[carNumber].finished){
		carsData[carNumber].lap--;
		string s=Globals.T("Lap")+" "+carsData[carNumber].lap+"/"+totalLaps;
		SetText(carNumber,lapsText,s);
		Debug.Log("Old Lap!");
	}
	hasCarFinished(carNumber);

	if(nearWP!=nearestWP){
		carsData[carNumber].nearestWP=nearWP;
		nearWP=nearestWP=nearWP;
		carsData[carNumber].nextWP=(carsData[carNumber].nearestWP+1)%waypoints.Count;
		if(carsData[carNumber].lap>0){
			string percent=""+Mathf.Floor(nearWP*1.0f/waypoints.Count*100);
			networkView.RPC("sendPercent",RPCMode.All,carNumber,percent+"%");
		}
	}
	// Wrong way means the nearest waypoint lies behind the last one; off path means it is more
	// than 10 units away.
	if(carsData[carNumber].lap>0){
		if(Pdiff<0){
			networkView.RPC("sendPercent",RPCMode.All,carNumber,WRONGWAY);		
		}
		if(dist>10){
			networkView.RPC("sendPercent",RPCMode.All,carNumber,OFFPATH);		
		}
	}
}

/// <summary>
/// Records the car at its place and broadcasts the top three as "place name time" lines.
/// </summary>
public void setPlace(int carNumber,int place){
	finishingOrder[place-1]=carNumber;
	string text="";
for(int i=0;i<3;i++){
	if(i>0){text=text+"\n";}
	int order=finishingOrder[i];
	if(order!=-1){
		text+=orderText[i+1]+"  "+T(Globals.animalNames[order])+"  "+formatTime(carsData[order].finishingTime);
	}
}
	networkView.RPC("sendMultiInfo",RPCMode.All,text);	
}
public string T(string s){
	return(Globals.T(s));
}
	
[RPC]
public void sendMultiInfo(string s){
SetTextAll(multiInfo,s);
}
	
string FINISHED="Finished";
/// <summary>
/// Carries either a progress percentage or the wrong-way and off-path warnings for the car's HUD.
/// </summary>
[RPC]
public void sendPercent(int carNumber,string s){
	SetText(carNumber,completedText,s);		
}

/// <summary>
/// Runs on every peer but acts only for local cars. The text reads "Not placed" for places at or
/// below 0, "Winner!" for first, and otherwise the place. Points scorePoints[places-1] are shown
/// next to the time, or next to "--:--" when the car didn't finish. The car is marked finished and
/// handed to the AI.
/// </summary>
[RPC]
public void setFinishText(int carNumber,int places,bool finished){
	if(carNumber==YOUR_CAR || carNumber==YOUR_CAR2){
	if(places<=0){
		SetText(carNumber,WinText,T("Not placed"));
	}else{
		SetText(carNumber,WinText,orderText[places]+" "+T("Place"));
	}
	if(places==1){
		SetText(carNumber,WinText,T("Winner")+"!");
	}
	string t=formatTime(carsData[carNumber].finishingTime);
	if(!finished){
		t="--:--";
	}
	SetText(carNumber,WinTime,t+" (+"+scorePoints[places-1]+")");
	 carsData[carNumber].automateCar=true;
	carsData[carNumber].finished=true;

	if(isServer() && places==-1 && numberOfPlayersLeft()==0){
		SetMode(MODE.END,5.0f);
	}
	music.audio.Stop();
	cheer.audio.Play();
}
}

bool isServer(){
	return Network.isServer;
}

/// <summary>
/// A car finishes once its lap exceeds totalLaps and before final scores are set. It gets the
/// current place and its points, and places moves on. When a human finishes, the race goes to END
/// if no humans are left, otherwise to a 30-second RUNNERS_UP.
/// </summary>
void hasCarFinished(int carNumber){
	if(carsData[carNumber].lap>totalLaps && !carsData[carNumber].finished && places<100){
		carsData[carNumber].finished=true;
		carsData[carNumber].finishingTime=Time.time-startTime;
		Debug.Log("places="+places);
		int player=carsData[carNumber].playerNumber;
		networkView.RPC("setFinishText",RPCMode.All,carNumber,places,true);	
	
		setPlace(carNumber,places);
	
		carsData[carNumber].totalScore+=scorePoints[places-1];
		Debug.Log("*Car "+Globals.animalNames[carNumber]+" "+places+"th place... score "+scorePoints[places-1]);
		places++;
carsData[carNumber].driver.animation.CrossFade("cheering2");
carsData[carNumber].driver.animation.wrapMode=WrapMode.Loop;
		if(player!=-1){
			if(numberOfPlayersLeft()==0){
				SetMode(MODE.END,5.0f);
			}else{
				SetMode(MODE.RUNNERS_UP,30.0f);
			}
		}
	networkView.RPC("UpdateScore",RPCMode.All,carNumber,carsData[carNumber].totalScore);
	}
}

/// <summary>
/// Moves the driving pose 0.05 of the animation per call: toward 0 when steering right, toward 1
/// when steering left, and back toward 0.5 when straight. At 0.6 going straight it becomes 0.55.
/// </summary>
void animateDriver(GameObject driver,float leftright){
	float animateController=driver.animation["driving"].normalizedTime;
	float speed=0.05f;
	float val;		
	val=.5f;
	if(leftright>0 || leftright==0 && animateController>0.5f){
		val=Mathf.Max(0,animateController-speed);
	}
	if(leftright<0 || leftright==0 && animateController<0.5f){
		val=Mathf.Min(1,animateController+speed);
	}
	driver.animation["driving"].normalizedTime=val;
	driver.animation["driving"].speed=0;
}
/// <summary>
/// Sets the pose directly from steering: -1 gives 1, 0 gives 0.5 and 1 gives 0.
/// </summary>
void animateDriver0(GameObject driver,float leftright){
	float val=(1-leftright)/2;
	val=Mathf.Max(0,Mathf.Min(1,val));
	driver.animation["driving"].normalizedTime=val;
	driver.animation["driving"].speed=0;
}

/// <summary>
/// Drives a computer car along the waypoints. It blends half its velocity toward its facing, weaves
/// around the path, advances waypoints and laps, and limits acceleration and turning. Then it faces
/// the car along its motion and, in single player, adjusts its top speed against the human players.
/// </summary>
void MoveAICar(GameObject carAI,int N){
	float tmpY=carAI.rigidbody.velocity.y;
	carAI.rigidbody.velocity=new Vector3(carAI.rigidbody.velocity.x,0,carAI.rigidbody.velocity.z);
	if(carAI.rigidbody.velocity.magnitude>0){
		float ratio=0.5f;
		carAI.rigidbody.velocity=carAI.rigidbody.velocity*(ratio)+carAI.transform.forward.normalized*carAI.rigidbody.velocity.magnitude*(1-ratio);
	}
	Vector3 eAngles=carAI.transform.localEulerAngles;
	float maxRot=50.0f;	
	carAI.transform.localEulerAngles=new Vector3(Mathf.Clamp(eAngles.x>180?eAngles.x-360: (eAngles.x<-180?eAngles.x+360:eAngles.x),-maxRot,maxRot),eAngles.y,Mathf.Clamp(eAngles.z>180?eAngles.z-360: (eAngles.z<-180?eAngles.z+360:eAngles.z),-maxRot,maxRot));
	
	// The weave phase wanders by at most ±0.099 radians a step.
	carsData[N].offsetAngle+=Random.Range(-0.99f,0.99f)*0.1f;
	
	Vector3 start=(waypoints[carsData[N].nextWP]-waypoints[carsData[N].nearestWP]);
	// (z,0,-x) is perpendicular to the path segment; the car aims up to 0.8 units to its side,
	// scaled by cos of the phase.
	Vector3 offset=(new Vector3(start.z,0,-start.x)).normalized*Mathf.Cos(carsData[N].offsetAngle)*0.4f*2;
	
	carAI.rigidbody.angularVelocity=Vector3.zero;
	Vector3 pos=carAI.transform.position;

	float dist1=(pos-waypoints[carsData[N].nearestWP]-offset).magnitude;
	float dist2=(pos-waypoints[carsData[N].nextWP]-offset).magnitude;
	
	// The car moves to the next segment once the next waypoint is closer than the current one, and
	// reaching waypoint 0 counts a lap.
	if(dist2<dist1){
		carsData[N].nearestWP=carsData[N].nextWP;
		carsData[N].nextWP=(carsData[N].nextWP+1)%waypoints.Count;
		if(carsData[N].nextWP==0&&!carsData[N].finished){
			carsData[N].lap++;
			hasCarFinished(N);
		}
	}
	float topSpeed2=carsData[N].topSpeed;
	if(isOffroad(carAI)){
		topSpeed2=offRoadSpeed;
	}
	float closeToPath=carsData[N].closeToPath;

	Vector3 velocity=(waypoints[carsData[N].nextWP]-waypoints[carsData[N].nearestWP]).normalized;
	// closeToPath, set between 0.25 and 0.75 in SetCarData, weighs heading straight at the offset
	// target against following the segment's direction.
	velocity=(velocity*(1-closeToPath)+(waypoints[carsData[N].nextWP]+offset-pos).normalized*closeToPath);
	velocity.y=0;
	velocity=velocity.normalized*topSpeed2;

	// A spun-out car keeps its target direction but loses 5% speed per step. Otherwise speed may
	// rise by at most acceleration (0.1) per step.
	if(carsData[N].mode==Car.MODE.SPINOUT){
		velocity=velocity.normalized*(carAI.rigidbody.velocity.magnitude*0.95f);
	}else if(velocity.magnitude>carAI.rigidbody.velocity.magnitude+acceleration){
		velocity=velocity.normalized*(carAI.rigidbody.velocity.magnitude+acceleration);
	}
	
	Vector3 dir2=carAI.rigidbody.velocity.normalized;
	if(dir2.magnitude==0){dir2=carAI.transform.forward;}
	float angle=0;
	if(dir2.magnitude>0 && velocity.magnitude>0){
		Vector3 cross;
		cross=Vector3.Cross(velocity.normalized,dir2);
		// The y part of the cross product is the sine of the signed angle between the target and
		// current heading.
		angle=-Mathf.Asin(cross.y);

		float speed=carAI.rigidbody.velocity.magnitude;
		float d=0;
		// The turn is clamped to ±speed*turn and then shaped by angle³/max², so small errors turn
		// much less. At speed 5 the limit is 0.03, and an error of 0.015 gives 0.00375.
		angle=Mathf.Clamp(angle,-speed*turn,speed*turn);
		if(Mathf.Abs(speed)>0.0001f){
			angle=angle*angle*angle/(speed*turn*speed*turn);
		}
		velocity=rotateAroundY(dir2*velocity.magnitude,angle);
		
		float velAngle=0;
		if(Mathf.Abs(speed)>0.001f){
			
			// Scales the turn to -1..1 for the wheel angle and driver pose.
			velAngle=angle/(speed*turn);
		}
		
		carsData[N].wheels.transform.localEulerAngles=new Vector3(0,velAngle*wheelAngle+90,0);
		animateDriver(carsData[N].driver,velAngle);
	}

	carAI.rigidbody.velocity=velocity;

	carAI.rigidbody.velocity=new Vector3(carAI.rigidbody.velocity.x,tmpY,carAI.rigidbody.velocity.z);
	if(carsData[N].mode==Car.MODE.SPINOUT){
		float lesser=1.0f-(Time.time-carsData[N].startTimeOfMode)/carsData[N].timeOfMode;
		carAI.transform.RotateAround(Vector3.up,0.4f*lesser*lesser);
	}else{
		// Faces the car along its velocity: Atan2(x,z) gives a yaw of 0 for +z and 90 for +x.
		float angle1=Mathf.Atan2(carAI.rigidbody.velocity.x,carAI.rigidbody.velocity.z)*Mathf.Rad2Deg;
		carAI.transform.eulerAngles=new Vector3(carAI.transform.eulerAngles.x,angle1,carAI.transform.eulerAngles.z);		
	}


// In single player, dt is 1 when the car is next to the fastest human and falls to 0.99 at 10
// units or more. Cars placed ahead of the fastest human have topSpeed multiplied by dt, down to
// maxSpeed/1.15. Cars behind the slowest human have it divided by dt, up to maxSpeed*1.15.
if(!Globals.multiplayer){
	int order=GetOrder(N);
	float dt=0.99f*1;

	dt=Mathf.Max(0.99f,1-0.001f*(cars[N].transform.position-cars[fastestHuman].transform.position).magnitude);
	if(order<carsData[fastestHuman].order && carsData[N].topSpeed>maxSpeed/1.15f){ // race the fastest
		carsData[N].topSpeed*=dt; // faster
	}

	if(order>carsData[slowestHuman].order && carsData[N].topSpeed<maxSpeed*1.15f){ // race the slowest
		carsData[N].topSpeed/=dt; // slower
	}
}
}

/// <summary>
/// Place is 1 plus the number of cars ahead. A car is ahead if it has more laps, or the same lap
/// and a higher nearestWP, or both equal and it is closer to its next waypoint.
/// </summary>
int GetOrder(int carNumber){
	int order=1;
	for(int k=0;k<cars.Length;k++){
		if(k!=carNumber){
			if(carsData[k].lap>carsData[carNumber].lap){
				order++;
			}else if(carsData[k].lap==carsData[carNumber].lap){
				if(carsData[k].nearestWP>carsData[carNumber].nearestWP){
					order++;
				}else if(carsData[k].nearestWP==carsData[carNumber].nearestWP){
					Vector3 v=cars[k].transform.position-waypoints[carsData[k].nextWP];
					if(v.sqrMagnitude<(cars[carNumber].transform.position-waypoints[carsData[carNumber].nextWP]).sqrMagnitude){
						order++;
					}
				}
			}
		}
	}
return order;
}

/// <summary>
/// carOrder[place-1] holds the car in that place; only the first six slots are filled.
/// </summary>
int [] carOrder=new int[]{-1,-1,-1,-1,-1,-1,-1,-1};
/// <summary>
/// Refreshes each car's order and fills carOrder for the first six cars.
/// </summary>
void GetOrders(){
	for(int i=0;i<6;i++){
		int order=GetOrder(i);
		carsData[i].order=order;
		carOrder[order-1]=i;
	}
}
}
