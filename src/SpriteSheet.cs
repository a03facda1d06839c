/*
 * Plays a flipbook animation by moving the main texture's offset across a columns-by-rows grid at
 * framesPerSecond, optionally destroying its object once the frame index wraps.
 */
using UnityEngine;

public class SpriteSheet : MonoBehaviour {
	public int columns = 5;
	public int rows = 5;
	public float framesPerSecond = 24.0f;
	public bool destroyWhenDone;
	
	private int lastIndex;
	private float startTime;
	
	void Start () {
		startTime = Time.time;
		renderer.material.SetTextureScale ("_MainTex", new Vector2(1.0f/columns, 1.0f/rows));
	}
	// Update is called once per frame
	void Update () {
		int index = (int)((Time.time - startTime) * framesPerSecond);
		
		index = index % (columns * rows);
		if (index < lastIndex && destroyWhenDone) {
			Destroy (gameObject);
			return;
		}
		lastIndex = index;
		Vector2 size = new Vector2 (1.0f / columns, 1.0f / rows);
		int ux = index % columns;
		int vy = index / columns;
		// V is flipped so frame 0 is the top-left cell: with 5x5, index 7 gives ux 2, vy 1, offset
		// (0.4, 0.6).
		Vector2 newOffset = new Vector2(ux * size.x, 1.0f - size.y - vy * size.y);
		renderer.material.SetTextureOffset ("_MainTex", newOffset);
		renderer.material.SetTextureScale ("_MainTex", size);
	}
}
