using UnityEngine;

public class StartMusic : MonoBehaviour {
	public GameObject MusicBox;	
	// Use this for initialization
	void Start () {
		// Spawns and plays the music only when no object named MusicBox is found, so revisiting
		// this scene does not start a second track.
		if(GameObject.Find("MusicBox") == null)
		{
			GameObject MusicPlayer;
			MusicPlayer = (GameObject)Instantiate(MusicBox);
			MusicPlayer.name = "MusicBox";
			
			MusicPlayer.audio.Play();
			DontDestroyOnLoad(MusicPlayer);
		}
	}
	/// <summary>
	/// Stops the playing music by removing it, so the next visit to this scene starts it again.
	/// </summary>
	public void StopMusic()
	{
		Destroy(GameObject.Find("MusicBox"));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
