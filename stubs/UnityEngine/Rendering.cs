// Stand-in for the game engine (not the engine itself): cameras, renderers, materials, textures,
// text and sound keep their state; nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Component
	{
		/// <summary>The part of the screen it draws to, from 0 to 1, y counting up from the bottom.</summary>
		public Rect rect = new Rect(0, 0, 1, 1);
		public bool orthographic;
		public float orthographicSize = 5;

		/// <summary>The active camera tagged MainCamera.</summary>
		public static Camera main { get { return Host.MainCamera(); } }
		public static Camera mainCamera { get { return Host.MainCamera(); } }

		void Frame(out float px, out float py, out float pw, out float ph, out float halfHeight)
		{
			px = rect.x * Screen.width;
			py = rect.y * Screen.height;
			pw = rect.width * Screen.width;
			ph = rect.height * Screen.height;
			halfHeight = orthographic ? orthographicSize : System.MathF.Tan(30 * Mathf.Deg2Rad); // a perspective camera sees 60 degrees high
		}

		/// <summary>A ray from a screen point in pixels, through this camera's part of the screen.</summary>
		public Ray ScreenPointToRay(Vector3 p)
		{
			Frame(out float px, out float py, out float pw, out float ph, out float half);
			float nx = (p.x - px) / pw * 2 - 1, ny = (p.y - py) / ph * 2 - 1;
			Vector3 across = new Vector3(nx * half * pw / ph, ny * half, 0);
			if (orthographic) return new Ray(transform.position + transform.rotation * across, transform.forward);
			return new Ray(transform.position, transform.rotation * (across + Vector3.forward));
		}

		/// <summary>The screen point in pixels of a world point; z is its depth in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Frame(out float px, out float py, out float pw, out float ph, out float half);
			Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			float depth = orthographic ? 1 : local.z;
			float nx = local.x / (depth * half * pw / ph), ny = local.y / (depth * half);
			return new Vector3(px + (nx + 1) / 2 * pw, py + (ny + 1) / 2 * ph, local.z);
		}
	}

	public class Texture : Object { }

	/// <summary>Missing art is a blank white texture; GetPixel repeats it beyond its edges.</summary>
	public class Texture2D : Texture
	{
		readonly int width, height;
		readonly Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
		}

		int Index(int x, int y) { return (((y % height) + height) % height) * width + ((x % width) + width) % width; }
		public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		public Material(string name) { this.name = name; }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { textures["_MainTex"] = value; } }
		public Vector2 mainTextureOffset { get { return offsets.TryGetValue("_MainTex", out Vector2 v) ? v : new Vector2(0, 0); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return scales.TryGetValue("_MainTex", out Vector2 v) ? v : new Vector2(1, 1); } set { SetTextureScale("_MainTex", value); } }
		public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
		public void SetTextureOffset(string name, Vector2 offset) { offsets[name] = offset; }
		public void SetTextureScale(string name, Vector2 scale) { scales[name] = scale; }
	}

	public class Renderer : Component
	{
		Material shared;
		bool ownCopy;

		public Material sharedMaterial { get { return shared; } set { shared = value; ownCopy = false; } }

		/// <summary>This renderer's own copy of its material, made on first read.</summary>
		public Material material
		{
			get
			{
				if (!ownCopy && shared != null)
				{
					shared = new Material(shared);
					ownCopy = true;
				}
				return shared;
			}
			set { sharedMaterial = value; }
		}

		internal override Component CloneComponent()
		{
			Renderer copy = (Renderer)base.CloneComponent();
			copy.ownCopy = false;
			return copy;
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
		public float offsetZ;
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Component
	{
		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	/// <summary>Lines are counted, not drawn.</summary>
	public static class Gizmos
	{
		internal static int lines;
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { lines++; }
	}
}
