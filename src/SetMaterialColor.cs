using UnityEngine;

public class SetMaterialColor : MonoBehaviour {
	
	public Color color;

	// Use this for initialization
	void Start () {
		
		renderer.material.color = color;
		
	}

	Material tempMat;
	void  OnDrawGizmos () {
		// Copies the material once so editing the colour in the editor does not change the shared
		// asset for other objects; later draws reuse the copy.
		if (renderer.sharedMaterial != tempMat) tempMat = new Material(renderer.sharedMaterial);
		
		tempMat.color = color;
		
		renderer.sharedMaterial = tempMat;
		
	}

	// Update is called once per frame
	void Update () {
		
	}
}
