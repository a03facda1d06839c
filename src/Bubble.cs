/*
 * Plays the "Bubble expand" clip from its start on Expand and remembers the car number, which Pop
 * hands to MainGame along with this object.
 */
using UnityEngine;

public class Bubble : MonoBehaviour {
	
	int carNumber;
	
	void Start () {
	}
	
	public void ResetAnimation()
	{
		animation["Bubble expand"].time=0;
		animation.Stop();
	}
	
	public void Expand(int N)
	{
		Debug.Log("EXPAND");
		carNumber=N;
		animation["Bubble expand"].time=0;
		animation["Bubble expand"].normalizedSpeed=1;
		animation.Play("Bubble expand", PlayMode.StopAll);
	}
	
	public void Pop()
	{
		MainGame.instance.Pop(gameObject, carNumber);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
