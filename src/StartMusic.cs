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
			
			(MusicPlayer.audio as AudioSource).Play();
			DontDestroyOnLoad(MusicBox);
		}
	}
	public void StopMusic()
	{
		(MusicBox.audio as AudioSource).Stop();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
