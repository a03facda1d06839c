/*
 * Holds one car's race state: waypoint progress, lap, placing, held item and a timed driving mode.
 * SetMode stores the mode, its duration and the start time taken from Time.time. CheckMode has to
 * be polled afterwards; once the duration has passed, it returns BOOST or SPINOUT to NORMAL.
 */
using UnityEngine;

public class Car {
	
	public enum MODE
		{
			NORMAL,
			BOOST,
			SPINOUT
		}
		
	public enum ITEMS
		{
			NONE,
			QUESTION,
			ROCKET,
			BANANA,
			HAMMER,
			BUBBLE,
			SPIKES
		}
	
	public int nearestWP;
	public int nextWP;
	public int lap = 1;
	public float closeToPath = 0.75f;
	
	public int place = 1000;
	public float finishingTime = 99.0f;
	public bool finished;
	
	public float topSpeed = 6.0f;
	
	public GameObject backwheels;
	public GameObject wheels;
	
	public GameObject driver;
	
	public int order = 1;
	
	public GameObject camera;
	
	public int playerNumber = -1;
	
	public float timeUntilNext = 1.0f;

	public float lastforward = 1.0f;
	
	public bool automateCar;

	public ITEMS item = ITEMS.HAMMER;
	
	public float timeOfWeapon = 1.0f;
	
	public int totalScore;
	
	public float offsetAngle;
	
	public float timeOfLastWeapon;
	
	public float lastleftright;
	
	public MODE mode;
	
	public float timeOfMode = 1.0f;
	
	public float startTimeOfMode;
	
	public float startTimeOfWeapon;
	
	public void CheckMode()
	{
		float deltaTime = Time.time - startTimeOfMode;
		// This compares elapsed time with the duration. For example, SetMode(BOOST, 2) called at
		// time 10 switches back once Time.time reaches 12.
		if ((deltaTime / timeOfMode) >= 1.0f)
		{
			if (mode == MODE.BOOST)
			{
				Debug.Log("BACK TO NORMAL " + deltaTime);
				mode = MODE.NORMAL;
			}
			else if (mode == MODE.SPINOUT)
			{
				Debug.Log("BACK TO NORMAL " + deltaTime);
				mode = MODE.NORMAL;
			}
		}
	}
	
	public void SetMode(MODE m, float t)
	{
		mode = m;
		timeOfMode = t;
		startTimeOfMode = Time.time;
	}
}
