// Stand-in for the game engine (not the engine itself): meshes, real in their data, never drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 min, max;
		public Vector3 center { get { return (min + max) * 0.5f; } }

		internal static Bounds Around(IEnumerable<Vector3> points)
		{
			Bounds b = new Bounds { min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue, float.MinValue) };
			foreach (Vector3 p in points)
			{
				b.min = new Vector3(System.MathF.Min(b.min.x, p.x), System.MathF.Min(b.min.y, p.y), System.MathF.Min(b.min.z, p.z));
				b.max = new Vector3(System.MathF.Max(b.max.x, p.x), System.MathF.Max(b.max.y, p.y), System.MathF.Max(b.max.z, p.z));
			}
			return b;
		}

		/// <summary>The eight corners of this box carried by a matrix.</summary>
		internal Bounds Transformed(Matrix4x4 m)
		{
			List<Vector3> corners = new List<Vector3>();
			for (int i = 0; i < 8; i++)
				corners.Add(m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
			return Around(corners);
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		int[] tris = new int[0];
		Color[] cols = new Color[0];
		Vector4[] tans = new Vector4[0];

		// Each getter hands out a copy, as the engine does.
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }
		public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = (Color[])value.Clone(); } }
		public Vector4[] tangents { get { return (Vector4[])tans.Clone(); } set { tans = (Vector4[])value.Clone(); } }

		internal Bounds bounds { get { return Bounds.Around(verts); } }

		internal Mesh Copy() { return (Mesh)MemberwiseClone(); }

		public void Clear()
		{
			verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0];
			tris = new int[0]; cols = new Color[0]; tans = new Vector4[0];
		}

		/// <summary>Bounds follow the vertices here, so there is nothing to do.</summary>
		public void RecalculateBounds() { }

		/// <summary>May leave the mesh as it is.</summary>
		public void Optimize() { }

		/// <summary>Each vertex normal is the area-weighted sum of its triangles' normals.</summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 face = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]);
				for (int k = 0; k < 3; k++) n[tris[i + k]] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}

		/// <summary>Appends the meshes, each carried by its matrix; per-vertex data is kept only when every mesh has it.</summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
			List<Vector2> u = new List<Vector2>();
			List<Color> c = new List<Color>();
			List<Vector4> t = new List<Vector4>();
			List<int> tri = new List<int>();
			bool hasN = true, hasU = true, hasC = true, hasT = true;
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				int start = v.Count;
				foreach (Vector3 p in m.verts) v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(p) : p);
				hasN &= m.norms.Length == m.verts.Length;
				hasU &= m.uvs.Length == m.verts.Length;
				hasC &= m.cols.Length == m.verts.Length;
				hasT &= m.tans.Length == m.verts.Length;
				foreach (Vector3 p in m.norms) n.Add((useMatrices ? ci.transform.MultiplyVector(p) : p).normalized);
				u.AddRange(m.uvs);
				c.AddRange(m.cols);
				t.AddRange(m.tans);
				foreach (int i in m.tris) tri.Add(start + i);
			}
			verts = v.ToArray();
			norms = hasN ? n.ToArray() : new Vector3[0];
			uvs = hasU ? u.ToArray() : new Vector2[0];
			cols = hasC ? c.ToArray() : new Color[0];
			tans = hasT ? t.ToArray() : new Vector4[0];
			tris = tri.ToArray();
		}
	}

	public class MeshFilter : Component
	{
		Mesh shared;
		bool ownCopy;

		public Mesh sharedMesh { get { return shared; } set { shared = value; ownCopy = false; } }

		/// <summary>This filter's own copy of its mesh, made on first read.</summary>
		public Mesh mesh
		{
			get
			{
				if (!ownCopy) shared = shared == null ? new Mesh() : shared.Copy();
				ownCopy = true;
				return shared;
			}
			set { shared = value; ownCopy = true; }
		}

		internal override Component CloneComponent()
		{
			MeshFilter copy = (MeshFilter)base.CloneComponent();
			copy.ownCopy = false;
			return copy;
		}
	}
}
