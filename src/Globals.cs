using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Static shared state for menus, races, scores and localization; the MonoBehaviour instance itself
/// does nothing per frame.
/// </summary>
public class Globals : MonoBehaviour {
	
	//constants
	
	public static int PORT = 25125;
	/// <summary>
	/// Animal ids index animalNames, playerToAnimal and animalToPlayer, so they must stay 0 to 5 in
	/// this order.
	/// </summary>
	public static int GIRAFFE = 0;
	public static int ZEBRA = 1;
	public static int HIPPO = 2;
	public static int ELEPHANT = 3;
	public static int RHINO = 4;
	public static int LION = 5;
	
	public static string [] animalNames = {"Giraffe", "Zebra", "Hippo", "Elephant", "Rhino", "Lion"};
		
	// CONFIGURATION
	
	public static bool multiplayer = false;
	public static int playersOnDevice = 1;
	
	//data
	
	//animal that gets first, second, and third place playerwise
	public static int FIRST = GIRAFFE;
	public static int SECOND = ZEBRA;
	public static int THIRD = LION;
	/// <summary>
	/// Five entries kept sorted high to low; InsertScore keeps the count fixed by dropping the last
	/// one.
	/// </summary>
	public static List<int> scores = new List<int>{40, 30, 20, 10, 0}; //the last one replaces unqualified entries
	/// <summary>
	/// Parallel to scores: index i names scores[i], so both lists must change together.
	/// </summary>
	public static List<string> names = new List<string>{"temp", "temp", "temp", "temp", "temp"};	//strings must not be null
	
	//menu stuff
	
	public static int playerNumber = 0; 										//this is a convenience for multiplayer
	public static int playerNumber2 = 1;
	public static int numberOfPlayers = 0;												//	this should really be the same thing, but the animal builder is using playerNumber now
	/// <summary>
	/// playerToAnimal and animalToPlayer mirror each other; -1 means unassigned. Here player 0 has
	/// animal 3 and animal 3 has player 0.
	/// </summary>
	public static int [] playerToAnimal = {3, -1, -1, -1, -1, -1};			//	when a player chooses an animal, this is updated
	public static int [] animalToPlayer = {-1, -1, -1, 0, -1, -1};
	
	//race stuff
	
	public static List<ScoreOrder> scoreOrder = new List<ScoreOrder>(6)
	{
		new ScoreOrder(1234, 4),
		new ScoreOrder(4567, 5),
		new ScoreOrder(5900, 2),
		new ScoreOrder(6321, 3),
		new ScoreOrder(7654, 0),
		new ScoreOrder(9800, 1)
	};
	
	public static int cup = 3; // default mode is the cup
	
	public static bool screenEnabled = true;
	
	private static AndroidJavaClass UnityPlayer;
    private static AndroidJavaObject currentActivity;
    private static AndroidJavaClass AndroidHelper;
	
	public static int [] mapSet =
	{
		18,
		17,
		13,
		12,
		
		9,
		11,
		10,
		
		9,
		6,
		8,
		5,
		4,
		3,
		
		0,
		1,
		2
	};
	
	//localization stuff
	
	private static Dictionary<string, string> translate = new Dictionary<string, string>();
	public static string language = "English";
	private static string localLanguage = "English";
	public static bool asian = false;
	private static bool languageLoaded = false;
	
	private static int ENGLISH = 0;
	private static bool showEnglish = false;
	
	// Use this for initialization
	void Start () {
		
	}

	public static void ResetOrientation()
	{
		if (Screen.orientation != ScreenOrientation.Landscape)
			Screen.orientation = ScreenOrientation.Landscape;
	}
	
	// Given a player number, return a network player object corresponding to that player
	
	public static NetworkPlayer GetConnection (int playerNumber)
	{
		//this is the host
		if (playerNumber == 0)
		{
			// Player 0 is always the host; clients are numbered from 1.
			return Network.player;
		}
		//this is a client
		else
		{
			// Client n sits at Network.connections[n - 1], so player 2 is connections[1]; this
			// throws if that client is not connected.
			return Network.connections[playerNumber - 1];
		}
	}
	
	/// <summary>
	/// Must run before signIn, signOut or InitGooglePlay, which use the cached Java objects.
	/// </summary>
	public static void setupAndroidJava()
	{
		UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidHelper = new AndroidJavaClass("AndroidHelper");
	}
	
	public static void signOut()
	{
        AndroidHelper.CallStatic("SignOut", currentActivity);
	}
	
	public static void signIn()
	{
        AndroidHelper.CallStatic("SignIn", currentActivity);
		Debug.Log("SignIn called");
	}
	
	public static void InitGooglePlay()
	{
        AndroidHelper.CallStatic("InitializeGooglePlay", currentActivity);
	}
    
    public static string IntArrayToString(int[] ints)
    {
        string arrayString = string.Empty;
        for (int i = 0; i < ints.Length; ++i)
        {
            // Every element gets a leading comma, so {1,2} gives ",1,2" and an empty array gives
            // an empty string.
            arrayString += ("," + ints[i]);
        }
        return arrayString;
    }
	
	// if a host is already running, it does not start a new one
	
	public static void initServer()
	{
		if (!Network.isServer && !Network.isClient)
		{
			Debug.Log("Starting Local Server!");
			bool useNAT = false;
			// Zero extra connections allowed, on the shared PORT.
			Network.InitializeServer(0, Globals.PORT, useNAT);
			
			numberOfPlayers = playersOnDevice;
		}
	}
	
	// puts a new high score in order
	
	public static void InsertScore(int N)
	{
		// Strict greater-than, so a score equal to an existing one goes below it; a score not
		// above any entry is not stored, though scores are still saved.
		for (int i = 0; i < Globals.scores.Count; ++i)
		{
			if (N > Globals.scores[i])
			{
				Globals.scores.Insert(i, N);
				Globals.names.Insert(i, "Me");
				// Insert grew both lists by one; removing the tail restores five entries.
				Globals.scores.RemoveAt(Globals.scores.Count - 1);
				Globals.names.RemoveAt(Globals.names.Count - 1);
				break;
			}
		}
		Globals.SaveScores();
	}
	
	//erases all saved progress
	
	public static void ClearScores()
	{
		// Deletes every PlayerPrefs key, not only scores; the in-memory lists are untouched.
		PlayerPrefs.DeleteAll();
	}
	
	// save to local device
	
	public static void SaveScores()
	{
		for (int i = 0; i < Globals.scores.Count; ++i)
		{
			PlayerPrefs.SetInt("score"+i, Globals.scores[i]);
			PlayerPrefs.SetString("name"+i, Globals.names[i]);
		}
	}
	
	// load from local device
	
	public static void LoadScores()
	{
		// Only as many keys as scores holds are read; missing keys keep the defaults.
		for (int i = 0; i < Globals.scores.Count; ++i)
		{
			if (PlayerPrefs.HasKey("score"+i))
				Globals.scores[i] = PlayerPrefs.GetInt("score"+i);
			if (PlayerPrefs.HasKey("name"+i))
				Globals.names[i] = PlayerPrefs.GetString("name"+i);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
//accepts a full name - like "itemsHammer" - and it finds the sub-GameObject (useful for finding lighting)
	
	public static GameObject GetChild(GameObject GO, string name)
	{
        Transform[] ts = GO.GetComponentsInChildren<Transform>(true);
        // Starts at 1 because index 0 is GO's own transform, so GO itself never matches. Inactive
        // children are included.
        for (int i = 1; i < ts.Length; i++)
        {
			if (ts[i].gameObject.name == name)
			{
				return ts[i].gameObject;
			}
        }
        return null;
	}
	
	// Returns the IP address of the host device - currently always empty
	
	public static string LocalIPAddress()
	{
	    return string.Empty;
	}
	
	//given a language, this function returns true for Chinese, Japanese and Korean
	
	private static bool nonEuropean(string s)
	{
		if ((s == SystemLanguage.Chinese.ToString()) || (s == SystemLanguage.Korean.ToString()) || (s == SystemLanguage.Japanese.ToString()))
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	// Returns true when there are translations for a language
	
	public static bool hasTranslations(string s)
	{
		return true;
	}
	
	// Determines language based on the system language and the localization table
	
	public static void LoadLanguage()
	{
		if (languageLoaded == false)
		{
			languageLoaded = true;
			
			// Uses SystemLanguage names such as "English", which must match the header row of the
			// table.
			language = Application.systemLanguage.ToString();
			
			// Blanks the language so no header column matches and index 0 is used.
			if (nonEuropean(language) && (!hasTranslations(language)))
			{
				language = string.Empty;
				asian = true;
			}
			
			Debug.Log("Local language = " + language);
			
			TextAsset txt = (TextAsset)Resources.Load("Localization", typeof(TextAsset));
			string s = txt.text;
				
			// Table layout: row 0 language names, row 1 language codes, row 2 control, then one
			// key row per line; column 0 is the English key.
			string[] lines = s.Split(new char[] {'\n'});
			
			string[] header = lines[0].Split(new char[] {','});
			string[] code = lines[1].Split(new char[] {','});
			string[] control = lines[2].Split(new char[] {','});
			
			int language_index = 0;
			
			// Column 0 is skipped as it holds the key; with no match the index stays 0 and English
			// maps to itself.
			for (int i = 1; i < header.Length; ++i)
			{
				if (language == header[i])
				{
					language_index = i;
				}
			}
			
			localLanguage = code[language_index];
			
			translate = new Dictionary<string, string>();
			
			for (int i = 3; i < lines.Length; ++i)
			{
				string[] array = lines[i].Split(new char[] {','});
				// Rows too short for the chosen column are skipped instead of throwing.
				if (language_index < array.Length)
				{
					// Add throws on a repeated English key, so keys in column 0 must be unique.
					translate.Add(array[ENGLISH], array[language_index]);
				}
			}
		}
	}
	
	//global function that returns the sentence in another language given the key in the main language
	
	public static string T (string sentence)
	{
		// showEnglish bypasses the table entirely.
		if (showEnglish == true)
			return sentence;
		
		string s;
		
		if (translate.TryGetValue(sentence, out s))
		{
			return s;
		}
		else
		{
			return sentence;
		}
	}
}
