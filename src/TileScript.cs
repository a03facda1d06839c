using UnityEngine;

public class TileScript : MonoBehaviour {
	float SX = 12.8f;
	float W = 0.078125f;
	// Use this for initialization
	
	void Start () {
		
	}

Material mat;
/// <summary>
/// Runs in the editor whenever gizmos draw, snapping the tile's scale and position to a grid of W.
/// </summary>
void OnDrawGizmos() {
		// give each instance of this material a new texture scale, on a copy made once
		if (renderer.sharedMaterial != mat) mat = new Material (this.renderer.sharedMaterial);
		renderer.sharedMaterial = null;
		mat.mainTextureScale = new Vector2 (this.transform.localScale.x*SX, 1);
		renderer.sharedMaterial = mat;	
	
		// Rounds scale to the nearest multiple of W; for example, 0.2/0.078125 = 2.56, which
		// rounds to 3 and gives 0.234375.
		float distX = Mathf.Floor((transform.localScale.x)/W + 0.5f)*W;
		float distZ = Mathf.Floor((transform.localScale.z)/W + 0.5f)*W;
		transform.localScale = new Vector3(distX,transform.localScale.y,distZ);
		// Parity of the width in grid cells: odd widths get a half-cell shift so both edges land
		// on grid lines.
		int rem = System.Convert.ToInt32(Mathf.Floor((distX)/W + 0.5f ))%2;
		int rx = 0;
		int rz = 0;
		// At 0 or 180 degrees the width runs along x, otherwise along z; the other axis always
		// gets the half-cell shift.
		if (transform.localEulerAngles.y % 180 == 0)
		{
		rx = rem; rz = 1;
		}
		else { rz=rem; rx = 1; }
		float newPosx = Mathf.Floor(transform.localPosition.x/W)*W+ W/2* rx;
		float newPosz = Mathf.Floor(transform.localPosition.z/W)*W+ W/2*rz;
		transform.localPosition = new Vector3(newPosx, transform.localPosition.y, newPosz);	
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
