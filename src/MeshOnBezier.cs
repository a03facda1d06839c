/*
 * Builds a road mesh along a Bezier path by bending copies of one road piece's mesh, one copy per
 * section between consecutive path points. TransformMesh clears this object's children, reads
 * point and handle positions from the path's child objects, and warps each copy's vertices onto
 * the curve with BezierPoint and BezierTangent. It then either spawns separate children or, by
 * default, merges the copies into this object's mesh and joins matching vertices with AutoWeld. It
 * runs once at start and, while showTrackInEditor is set, on every gizmo draw so the editor shows
 * the track.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshOnBezier : MonoBehaviour {

	public GameObject roadPiece;
	public Bezier bezier;
	public bool showTrackInEditor;

	public float width = 1;
	public float height = 1;
	
	private bool combineMeshes = true; // false and true are supposed to be the same, but false messes things up...

	// Use this for initialization
	void Start () {
		TransformMesh();
	}


	void TransformMesh(){

		Debug.Log ("Transforming Mesh..");

		// Children are gathered first and destroyed afterwards, because destroying them while
		// enumerating the transform would change the collection being walked.
		List<GameObject> toRemove = new List<GameObject>();
		
		foreach(Transform child in transform){
			toRemove.Add(child.gameObject);
		}
		
		foreach (GameObject road in toRemove) {
			DestroyImmediate (road);
		}
		
		float minZ = 1000;
		float maxZ = -1000;
		List<Vector3> controlPoints = new List<Vector3>();
		List<Vector3> controlsIn = new List<Vector3>();
		List<Vector3> controlsOut = new List<Vector3>();


		// Points come from the path's children in hierarchy order, each with a ControlIn and a
		// ControlOut child. The three lists are indexed together, so each point needs exactly one
		// of each handle.
		foreach (Transform child in bezier.transform) {
			controlPoints.Add(child.transform.position);
			foreach (Transform child2 in child.transform) {
				if (child2.name == "ControlIn")
					controlsIn.Add (child2.transform.position);				
				if (child2.name == "ControlOut")
					controlsOut.Add (child2.transform.position);
			}
		}

		int numSections;
		// A looped path gets one section per point, closing back to point 0; an open path gets one
		// fewer. With 4 points, a looped path gives 4 sections and an open one gives 3.
		numSections = controlPoints.Count + (bezier.loop ? 0 : -1);

		CombineInstance[] arr = new CombineInstance[numSections];

		Mesh pieceMesh = roadPiece.GetComponent<MeshFilter>().sharedMesh;

		// foreach road piece, add new mesh to the array arr
		for (int k = 0; k < numSections; k++){
			
			// Mesh.uv and Mesh.vertices return copies, so each section starts again from the
			// undeformed piece.
			Vector2[] uvs = pieceMesh.uv;
			Vector3[] vertices = pieceMesh.vertices;

			if (k == 0) {
				for (int f=0; f<vertices.Length; f++){
					if (vertices[f].z<minZ) minZ = vertices[f].z;
					if (vertices[f].z>maxZ) maxZ = vertices[f].z;
				}
				Debug.Log (minZ + "<z<" + maxZ);
			}

			// Whatever range is logged above, z is mapped from -1..1, so z=-1 gives t=0, z=0 gives
			// t=0.5 and z=1 gives t=1.
			minZ = -1;
			maxZ = 1;

			// Wraps to 0 for the last section of a looped path, e.g. k=3 with 4 points gives
			// next=0.
			int next = (k+1)%(controlPoints.Count);
			
			// Bezier interpolation uses 4 points: P0 and P1, and the controls C0 and C1
			Vector3 P0 = controlPoints[k];
			// For every section except the first of an open path, the out handle keeps its own
			// length but is turned to point opposite the in handle, so consecutive sections meet
			// without a kink.
			Vector3 C0 = controlsOut[k];
			
			// make sure controls are mirrored
			if ((k > 0) || (bezier.loop))
				C0 = P0 + (C0-P0).magnitude * -1 * (controlsIn[k]-controlPoints[k]).normalized;
			
			Vector3 C1 = controlsIn[next];
			Vector3 P1 = controlPoints[next];
			
			
			for (int j=0; j<vertices.Length; j+=1) {
				
				// Shifting v by the section index continues the texture along the road instead of
				// repeating the same v range in each section.
				uvs[j] = new Vector2(uvs[j].x,uvs[j].y + k);
				float x = vertices[j].x * width;
				float y = vertices[j].y * height;
				float t = (vertices[j].z - minZ) / (maxZ - minZ);

				// use tangent to orient the mesh properly
				Vector3 tangent = BezierTangent(P0,C0,C1,P1,t);
				tangent.Normalize();

				// (tangent.z, 0, -tangent.x) is the tangent turned 90 degrees about the vertical
				// axis. The piece's x therefore moves the vertex sideways across the road, and its
				// y is added straight up, which keeps the road level.
				vertices[j] = BezierPoint(P0,C0,C1,P1,t) + new Vector3(tangent.z,0,-tangent.x) * x  + new Vector3(0,y,0);
				// Rounding to hundredths makes the end vertices of neighbouring sections match
				// exactly, so AutoWeld can merge them.
				vertices[j] = roundOff(vertices[j]);
			}
			
			// Add new mesh in the array
			if (!combineMeshes){
				
				GameObject newRoad = (GameObject) Instantiate (roadPiece);
				newRoad.name = "road " + k + " " + Time.deltaTime;
				newRoad.transform.parent = transform;
				newRoad.transform.eulerAngles = new Vector3(0,0,0);
				Mesh mesh = newRoad.GetComponent<MeshFilter>().mesh;
				
				mesh.vertices = vertices;
				mesh.RecalculateBounds();
				mesh.RecalculateNormals();
				newRoad.GetComponent<MeshCollider>().sharedMesh = null;
				newRoad.GetComponent<MeshCollider>().sharedMesh = mesh;
				
				continue;
			}
			
			Mesh newMesh = new Mesh();
			newMesh.vertices = vertices;
			newMesh.colors = pieceMesh.colors;
			newMesh.triangles = pieceMesh.triangles;
			newMesh.normals = pieceMesh.normals;
			newMesh.tangents = pieceMesh.tangents;
			newMesh.uv = uvs;
			
			arr[k].mesh = newMesh;
			
			
			// Vertices were built in world space from world point positions, and this inverse
			// matrix brings them back into this object's local space when they are combined.
			arr[k].transform = gameObject.transform.localToWorldMatrix.inverse;
		}
		
		if (combineMeshes){
			// The last build's mesh and this build's pieces are spent once combined.
			DestroyImmediate(gameObject.GetComponent<MeshFilter>().sharedMesh);
			gameObject.GetComponent<MeshFilter>().mesh = new Mesh();
			// Passing true, true merges all pieces into one submesh and applies each piece's
			// matrix.
			gameObject.GetComponent<MeshFilter>().mesh.CombineMeshes(arr,true, true);
			foreach (CombineInstance piece in arr) DestroyImmediate(piece.mesh);
			
			AutoWeld(gameObject.GetComponent<MeshFilter>().mesh, 0.001f, 1.0f);
			// Clearing the collider's mesh before reassigning it makes the collider rebuild from
			// the new mesh.
			gameObject.GetComponent<MeshCollider>().sharedMesh = null;
			gameObject.GetComponent<MeshCollider>().sharedMesh = gameObject.GetComponent<MeshFilter>().mesh;
			gameObject.renderer.sharedMaterial = roadPiece.renderer.sharedMaterial;
		}
		
	}
	
	/// <summary>
	/// Rounds each axis to the nearest 0.01, e.g. 1.236 becomes floor(123.6+0.5)/100 = 1.24.
	/// </summary>
	Vector3 roundOff(Vector3 P){
		int precision = 100;
		float x = Mathf.Floor(P.x*precision + 0.5f)/precision;
		float y = Mathf.Floor(P.y*precision + 0.5f)/precision;
		float z = Mathf.Floor(P.z*precision + 0.5f)/precision;
		return new Vector3(x,y,z);
	}

	void OnDrawGizmos() {
		
		if (showTrackInEditor)
			TransformMesh();
		
	}					

	/// <summary>
	/// Cubic Bezier in Bernstein form: t=0 returns P0, t=1 returns P1, and the handles C0 and C1
	/// pull the curve between them.
	/// </summary>
	Vector3 BezierPoint(Vector3 P0, Vector3 C0, Vector3 C1, Vector3 P1, float t){
		
		float y = 1-t;
		return y*y*y*P0 + 3*y*y*t*C0 + 3*y*t*t*C1 + t*t*t*P1;
	}
	
	/// <summary>
	/// This is the curve's derivative without its factor of 3. Callers use only its direction, so
	/// the scale does not matter.
	/// </summary>
	Vector3 BezierTangent(Vector3 P0, Vector3 C0, Vector3 C1, Vector3 P1, float t){
		float y = 1-t;
		return (-y*y*P0 + y*(y-2*t)*C0 + t*(2*y-t)*C1 + t*t*P1);
		
	}

		
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Merges vertices that have the same position under Vector3 equality and the same uv, then
	/// remaps the triangles to the merged indices and recalculates bounds and normals. Vertices are
	/// sorted into cubes of side bucketStep inside the bounding box, so each is compared only with
	/// earlier ones in its own cube; with min.x=-3 and bucketStep 1, x=-1.5 falls in cube 1.
	/// </summary>
	public static void AutoWeld(Mesh mesh, float threshold, float bucketStep)
		{
				Vector3[] oldVertices = mesh.vertices;
				Vector3[] newVertices = new Vector3[oldVertices.Length];
				Vector2[] oldUvs = mesh.uv;
				Vector2[] newUvs = new Vector2[oldVertices.Length];
				// old2new[i] holds the merged index that old vertex i became.
				int[] old2new = new int[oldVertices.Length];
				int newSize = 0;

				// Find AABB
				Vector3 min = new Vector3(float.MaxValue,float.MaxValue,float.MaxValue);
				Vector3 max = new Vector3(float.MinValue,float.MinValue,float.MinValue);
				for (int i = 0; i < oldVertices.Length; i ++) {
						if (oldVertices[i].x < min.x) min.x = oldVertices[i].x;
						if (oldVertices[i].y < min.y) min.y = oldVertices[i].y;
						if (oldVertices[i].z < min.z) min.z = oldVertices[i].z;
						if (oldVertices[i].x > max.x) max.x = oldVertices[i].x;
						if (oldVertices[i].y > max.y) max.y = oldVertices[i].y;
						if (oldVertices[i].z > max.z) max.z = oldVertices[i].z;
				}

				Debug.Log("min,max=" + min.x + ", " + max.x);
				Debug.Log("min,max=" + min.y + ", " + max.y);
				Debug.Log("min,max=" + min.z + ", " + max.z);
	    	
				// Make cubic buckets, each with dimensions "bucketStep"
	
				int bucketSizeX = Mathf.FloorToInt((max.x - min.x) / bucketStep) + 1;
				int bucketSizeY = Mathf.FloorToInt((max.y - min.y) / bucketStep) + 1;
				int bucketSizeZ = Mathf.FloorToInt((max.z - min.z) / bucketStep) + 1;
				List<int>[,,] buckets = new List<int>[bucketSizeX, bucketSizeY, bucketSizeZ];
	 
				// Make new vertices
				for (int i = 0; i < oldVertices.Length; i ++) {
			     
						// Determine which bucket it belongs to
						int x = Mathf.FloorToInt((oldVertices[i].x - min.x) / bucketStep);
						int y = Mathf.FloorToInt((oldVertices[i].y - min.y) / bucketStep);
						int z = Mathf.FloorToInt((oldVertices[i].z - min.z) / bucketStep);
			                         
						// Check to see if it's already been added
						if (buckets[x,y,z] == null)
								buckets[x,y,z] = new List<int>(); // Make buckets lazily
	         
						bool duplicate = false;
						for (int j = 0; j < buckets[x,y,z].Count; j ++) {
								Vector3 to = newVertices[buckets[x,y,z][j]];
								if (oldVertices[i] == to && oldUvs[i] == newUvs[buckets[x,y,z][j]]) {
										// Duplicate vertex
										old2new[i] = buckets[x,y,z][j];
										duplicate = true;
										break;
								}
						}
						if (duplicate)
								continue;

						// Vertex is unique (so far)
						newVertices[newSize] = oldVertices[i];
						newUvs[newSize] = oldUvs[i];
						buckets[x,y,z].Add(newSize);
						old2new[i] = newSize;
						newSize++;
				}
	     
				// Make new triangles
				int[] oldTris = mesh.triangles;
				int[] newTris = new int[oldTris.Length];
				for (int i = 0; i < oldTris.Length; i ++) {
						newTris[i] = old2new[oldTris[i]];
				}

				// Only the first newSize merged entries are filled, so they are copied into arrays
				// of exact length.
				Vector3[] vert = new Vector3[newSize];
				Vector2[] uvs = new Vector2[newSize];
				for (int n = 0; n < newSize; n++) {
						vert[n] = newVertices[n];
						uvs[n] = newUvs[n];
				}

				// Vertices are assigned before triangles because triangle indices must refer to
				// existing vertices.
				mesh.Clear();
				mesh.vertices = vert;
				mesh.uv = uvs;
				mesh.triangles = newTris;

				mesh.RecalculateBounds();
				mesh.RecalculateNormals();
				mesh.Optimize();
	}	
}
