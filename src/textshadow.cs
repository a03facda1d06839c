/*
 * Gives a TextMesh a black outline by cloning its object four times, offset up, down, right and
 * left by off. Each frame it keeps the clones' position, scale, rotation and text matching the
 * original.
 */
using UnityEngine;

public class textshadow : MonoBehaviour {
	public static float off = 0.05f;
	public Material shadow_material;
	private GameObject[] shadow = new GameObject[4];
	
	public bool hasShadow = true;
		
	/// <summary>
	/// The initializer reads the static off when each component is created, so later changes to off
	/// do not move existing shadows.
	/// </summary>
	private Vector3[] offsets =  { new Vector3(0,off,0),
	new Vector3(0,-off,0),
	new Vector3(off,0,0),
	new Vector3(-off,0,0)};
	
	public void noShadow() {
		hasShadow = false;
		
	}
	
	// Use this for initialization
	void Start () {
	if (hasShadow)
	{
	for (int i=0;i<offsets.Length;i++)
	{
		shadow[i] = (GameObject) Instantiate(gameObject);	
		// The clones carry this component too; turning hasShadow off before their Start runs stops
		// them from cloning themselves in turn.
		shadow[i].GetComponent<textshadow>().noShadow();
		shadow[i].transform.position = transform.position+offsets[i];
		shadow[i].GetComponent<TextMesh>().offsetZ=0.1f;
		shadow[i].renderer.material = shadow_material;	
			shadow[i].renderer.material.color = Color.black;
		
	}
	}
	}
	public void SetShadowText(string s)
	{
		if (hasShadow){
		for (int i=0;i<offsets.Length;i++)
			{
				if (shadow[i] != null)
					shadow[i].GetComponent<TextMesh>().text = s;	
			}
		}
	}
		
	// Update is called once per frame
	void Update () {
		

if (hasShadow){
	for(int i=0;i<offsets.Length;i++)
	{
		shadow[i].transform.position = transform.position+offsets[i];
		
		if (transform.parent != null) {
			// Clones are created without a parent, so the parent's scale is folded in to match the
			// original's apparent size.
			shadow[i].transform.localScale = Vector3.Scale(transform.localScale,transform.parent.localScale);	
		} else {
			shadow[i].transform.localScale = transform.localScale;	
		}
		shadow[i].transform.rotation = transform.rotation;
		if (shadow[i].GetComponent<TextMesh>().text != GetComponent<TextMesh>().text )
			shadow[i].GetComponent<TextMesh>().text = GetComponent<TextMesh>().text;	
		shadow[i].renderer.material.color = Color.black;
	}
}
	}
}
