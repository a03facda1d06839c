/*
 * Holds per-race settings set in the editor and places the ground plane. SetGroundMaterial applies
 * the ground material and height at run time, and OnDrawGizmos does the same in the editor through
 * the shared material.
 */
using UnityEngine;

public class GameInfo : MonoBehaviour {

	public string raceName="Race X";
	public float resetHeight=-1;
	public float mapScale=1;
	public bool hasShadows;
	public bool useMapColors;
	public GameObject[] hide;
	public Material groundMaterial;
	public Material mapMaterial;
	public GameObject plane;
	public float planeHeight=-1;
	// Use this for initialization
	void Start () {
	
	}
	public void SetGroundMaterial(){
		if(plane!=null){
			plane.renderer.material=groundMaterial;
			plane.transform.localPosition=new Vector3(plane.transform.localPosition.x,planeHeight,plane.transform.localPosition.z);
		}
	}
	/// <summary>
	/// Using sharedMaterial here keeps the editor from making material copies.
	/// </summary>
	void OnDrawGizmos(){
		if(plane!=null){
		plane.renderer.sharedMaterial=groundMaterial;
			plane.transform.localPosition=new Vector3(plane.transform.localPosition.x,planeHeight,plane.transform.localPosition.z);
		}
	}
	// Update is called once per frame
	void Update () {
	}
}
