/*
 * Runs the title menu. Axis input and mouse clicks move a highlight across the buttons array, and
 * releasing Click or Fire2 writes the chosen play mode into Globals and MainGame before loading
 * the character scene. Update ignores input while a fade runs or while Globals.screenEnabled is
 * false, which the Help and Settings overlays set when loaded additively.
 */
using UnityEngine;
using System;
using System.Text;

public class TitleScreen : MonoBehaviour {
	public GameObject fade;
	public GameObject[] buttons;
	public GameObject titleText;
	public GameObject startText;
	public GameObject LeftGUI;
	public GameObject RightGUI;
	public static TitleScreen instance;	

	public enum FADE { UP, NONE, DOWN };
	public FADE fademode;
	private Color originalColor;
	private float lastVertical;
	float fadeStart = 0.123f;
	float fadeDownTime = 0.5f;
	float fadeUpTime = 1f;
	public Color fadeColor = Color.black;
	string fadeToLevel = "";
	/// <summary>
	/// Static, so the highlighted button survives reloading this scene and Start re-highlights it.
	/// </summary>
	static int selectedButton= 0;
	static int lastSelected = 0;
	Color highlightColor = Color.yellow;
	int NumberOfButtons = 3;
	float lastChangeTime;
	// Use this for initialization
	void Start () {
		instance = this;
		Globals.screenEnabled = true;
		Globals.ResetOrientation();
	 	MainGame.AlignGUI(Camera.mainCamera,LeftGUI,RightGUI,10);
		
		originalColor = GameObject.Find("SinglePlayerButton").renderer.material.color;
		MainGame.YOUR_CAR = -1;
		MainGame.YOUR_CAR2 = -1;
		for (int i=0;i<6;i++)
		{
		Globals.playerToAnimal[i] = -1;
		Globals.animalToPlayer[i] = -1;
		}
		SelectButton(selectedButton,false);
		Globals.LoadLanguage();
		
		
			
		
		if (Globals.language != SystemLanguage.English.ToString())
		{
			// For non-English text, each space-separated word of the translated title goes on its
			// own line.
			string title = Globals.T ("Wild animal racing");		
			title = string.Join("\n", title.Split(' '));		
			titleText.GetComponent<TextMesh>().text = title;
		}
		
		
		startText.GetComponent<TextMesh>().text = Globals.T("Start");
			
	}
	
	/// <summary>
	/// Uppercases a leading a–z letter of each space-separated word, so "wild animal" becomes "Wild
	/// Animal"; empty pieces from repeated spaces are kept.
	/// </summary>
	private string TitleCase(String s) {
	
		string[] x = s.Split(' ');
		for(int j=0;j<x.Length;j++)
		{
		string y = x[j];
		if (y.Length > 0 && y[0] >='a' && y[0] <='z')
		{
		StringBuilder sb = new StringBuilder(y);
		sb[0] = Char.ToUpper (y[0]);
		y = sb.ToString();
		}
		
		x[j] = y;
		}
		
		return string.Join(" ", x);
	}
	public void PlayClick()
	{
		audio.Play();
	}
	public void PlaySound(AudioClip clip)
	{
		audio.PlayOneShot(clip);
	}
	void FadeDownTo(string s)
	{
			fademode = FADE.DOWN;
			fade.SetActiveRecursively(true);
			fadeColor.a = 0.0f;
			fade.renderer.material.color = fadeColor;
			fadeStart = Time.time;
			fadeToLevel = s;
	}
	
		
	void FadeUp()
	{
			fademode = FADE.UP;
			fade.SetActiveRecursively(true);
			fadeColor.a = 1.0f;
			fade.renderer.material.color = fadeColor;
			fadeStart = Time.time;
			Debug.Log("fadeStart="+Time.time);
	}
	
	/// <summary>
	/// Returns true on every frame a fade is active. DOWN raises alpha from 0 to 1 over
	/// fadeDownTime (0.25 s in gives 0.5), then loads fadeToLevel. UP lowers alpha over fadeUpTime,
	/// then hides the overlay and switches to NONE.
	/// </summary>
	bool isFading()
	{
		if (fademode == FADE.NONE)
			return false;
		if (fademode == FADE.DOWN)
		{
			if (Time.time - fadeStart < fadeDownTime)
			{
			Color c = fade.renderer.material.color;
			c.a = (Time.time - fadeStart)/fadeDownTime;
			fade.renderer.material.color = c;
			}
			else
				Application.LoadLevel(fadeToLevel);
	
	}
	if (fademode == FADE.UP)
	{
		if (Time.time - fadeStart < fadeUpTime)
		{
		Color c = fade.renderer.material.color;
		c.a =1 - (Time.time - fadeStart)/fadeUpTime;
		fade.renderer.material.color = c;
		}
		else
		{	
		fade.SetActiveRecursively(false);
		fademode = FADE.NONE;
		}
	}
	return true;
	}
	
	void SelectButton(int i, bool playAudio)
	{
		selectedButton = i;
		// The old highlight is cleared before the new one is set, so reselecting the same index
		// leaves it highlighted.
		buttons[lastSelected].renderer.material.color = originalColor;
		buttons[selectedButton].renderer.material.color = highlightColor;
		lastSelected = selectedButton;
		if (playAudio)
			audio.Play();			
	}
	
	void Up()
	{
	// Adding NumberOfButtons-1 instead of subtracting 1 keeps the remainder non-negative: from 0
	// it wraps to 2.
	selectedButton = (selectedButton + NumberOfButtons -1)%NumberOfButtons;
	SelectButton(selectedButton, true);
	lastChangeTime = Time.time;
	}
	void Down()
	{
	selectedButton = (selectedButton +1)%NumberOfButtons;
	SelectButton(selectedButton, true);
	lastChangeTime = Time.time;
	}
	// Update is called once per frame
	void Update () {
		if (isFading()) return;
		if (!Globals.screenEnabled) return;
		float v = Input.GetAxis("Vertical");
		// When the axis is easing back toward zero, the 0.3 s repeat delay is cleared so the next
		// push registers at once.
		if (v > 0 && v < lastVertical)
			lastChangeTime = 0;
		if (v < 0 && v > lastVertical)
			lastChangeTime = 0;
		if (Time.time - lastChangeTime > 0.3f)
		{
		const float thresh = 0.1f;
		// A step needs the axis past 0.1 and still moving further that way, so a steady held value
		// does not repeat.
		if (v > thresh && v > lastVertical)
		{
			Up();
		}
		else
		if (v < -thresh && v < lastVertical)
		{
			Down();
		}
		
		}
		
		if (Input.GetButtonDown("Click"))
		{
		Ray ray = Camera.mainCamera.ScreenPointToRay (Input.mousePosition);

		RaycastHit hit;
			if (Physics.Raycast(ray, out hit)) {

			GameObject gameObject = hit.collider.gameObject;
				if (gameObject.name == "TwoPlayerButton" || 
					gameObject.name == "OppositeButton" ||
				    gameObject.name == "SinglePlayerButton")
				{
					for (int i=0;i<buttons.Length;i++)
					if (buttons[i].name == gameObject.name)
						{
						SelectButton(i,true);
						}
				}
			
			audio.Play();
			}
			
		}
		if (Input.GetKeyDown(KeyCode.C))
		{
			Application.LoadLevel("ConnectLAN");
		}
		if (Input.GetButtonUp("Fire2"))
		{
			Selected(buttons[selectedButton].name);
			Application.LoadLevel("ChooseCharacter");
		}
			
		// A release on Help or Settings opens that overlay; a release anywhere else, even on no
		// collider, starts the game with the highlighted mode.
		if (Input.GetButtonUp("Click"))
		{	
		Ray ray = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		bool showedthing = false;

		if(Physics.Raycast(ray, out hit)) {

			GameObject gameObject = hit.collider.gameObject;

			if(gameObject.name == "Help Button") {
				showedthing = true;
				Globals.screenEnabled = false;
				Application.LoadLevelAdditive("Instructions");
			}
			if(gameObject.name == "Settings Button") {
				showedthing = true;
				Globals.screenEnabled = false;
				Application.LoadLevelAdditive("Settings");
			}
		}
	
		
		if (!showedthing)
		{
			Selected(buttons[selectedButton].name);
			Application.LoadLevel("ChooseCharacter");
		}
		}
	if (Input.GetKeyDown(KeyCode.Escape))
		Application.Quit();
	lastVertical= v;
	
	}
	
	
	/// <summary>
	/// Names other than the three mode buttons leave the player counts and split-screen setting
	/// unchanged.
	/// </summary>
	void Selected(string goName)
	{
		
		if (goName == "TwoPlayerButton")
		{
		Globals.playersOnDevice =2;
		Globals.numberOfPlayers = 2;
		MainGame.splitScreen = MainGame.SPLITSCREEN.ABOVE_BELOW;
		Debug.Log ("***TWO PLAYERS****");
		}
		else if (goName == "SinglePlayerButton")
		{
		Globals.playersOnDevice = 1;
		Globals.numberOfPlayers = 1;	
		MainGame.splitScreen = MainGame.SPLITSCREEN.NONE;
		}
		else if (goName == "OppositeButton")
		{
		Globals.playersOnDevice = 2;
		Globals.numberOfPlayers = 2;	
		MainGame.splitScreen = MainGame.SPLITSCREEN.OPPOSITE;
		}
	
	}
}
