// Stand-in for the game engine (not the engine itself): objects, game objects, components and
// transforms, written from what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		/// <summary>A destroyed object equals null, as the engine's objects do.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		/// <summary>
		/// Compares references only, so a destroyed object's Equals(null) is false here, unlike
		/// Unity, whose Equals treats a destroyed object as equal to null just as its == operator
		/// does.
		/// </summary>
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>Copies a game object with its whole hierarchy; the copy's root is named "X(Clone)".</summary>
		public static Object Instantiate(Object original)
		{
			// Only game objects can be copied here: a component or material throws
			// InvalidCastException, whereas Unity copies any Object and, for a component, returns
			// the matching component on the copied game object.
			return Host.Clone((GameObject)original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = Host.Clone((GameObject)original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) { Host.DestroyLater(obj); }
		public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }
		/// <summary>
		/// A component argument throws InvalidCastException here, whereas Unity accepts a component
		/// and applies the call to its game object.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { ((GameObject)obj).transform.root.gameObject.persistent = true; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool prefab, persistent;
		internal string scene;
		/// <summary>
		/// Any string is stored here, unlike Unity, where setting a tag that is not defined throws.
		/// </summary>
		public string tag = "Untagged";
		readonly Transform ownTransform;

		public GameObject(string name)
		{
			this.name = name;
			ownTransform = new Transform();
			Attach(ownTransform);
			Host.Register(this);
		}

		internal void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>True when it and all its parents are active; only then do its scripts run.</summary>
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.activeSelfValue) return false;
				return true;
			}
		}
		public bool active { get { return activeSelfValue; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			activeSelfValue = value;
			Activated();
		}
		public void SetActiveRecursively(bool value)
		{
			foreach (Transform t in GetComponentsInChildren<Transform>(true)) t.gameObject.activeSelfValue = value;
			Activated();
		}

		/// <summary>Animations set to play automatically start as their object becomes active.</summary>
		void Activated()
		{
			if (activeInHierarchy && Host.InScene(this))
				foreach (Animation a in GetComponentsInChildren<Animation>(false)) a.AutoPlay();
		}

		/// <summary>The first active object of that name in the loaded scenes.</summary>
		public static GameObject Find(string name) { return Host.Find(name); }

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T t) return t;
			return null;
		}

		/// <summary>Itself first, then its children depth-first.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			Collect(transform, includeInactive, found);
			return found.ToArray();
		}

		void Collect<T>(Transform t, bool includeInactive, List<T> found) where T : Component
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.components)
				if (c is T x) found.Add(x);
			foreach (Transform child in t.children) Collect(child, includeInactive, found);
		}

		/// <summary>
		/// Only attaches the new component; no Awake or OnEnable runs here, unlike Unity, which
		/// calls them during AddComponent.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			Attach(c);
			return c;
		}

		/// <summary>Calls the method of that name, private or public, on each script of this object.</summary>
		public void SendMessage(string methodName)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour b) Host.Call(b, methodName);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }

		public Renderer renderer { get { return owner.renderer; } }
		public AudioSource audio { get { return owner.audio; } }
		public Animation animation { get { return owner.animation; } }
		public Camera camera { get { return owner.camera; } }
		public NetworkView networkView { get { return owner.networkView; } }

		/// <summary>A new instance for a copied object; references into the copy are fixed later.</summary>
		internal virtual Component CloneComponent() { return (Component)MemberwiseClone(); }
		internal virtual void Remap(Dictionary<Object, Object> map) { }
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		internal override Component CloneComponent()
		{
			// Field initialisers run for the new instance; public fields are then copied over.
			MonoBehaviour copy = (MonoBehaviour)Activator.CreateInstance(GetType());
			// Only public fields are copied, so private fields marked with SerializeField keep
			// their initial values in the copy, unlike Unity; public fields of types Unity does
			// not serialize are copied here.
			foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				f.SetValue(copy, f.GetValue(this));
			return copy;
		}

		internal override void Remap(Dictionary<Object, Object> map)
		{
			// Remaps single Object fields and Object arrays only; a List of Objects keeps pointing
			// into the original, whereas Unity remaps serialized lists too.
			foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				object value = f.GetValue(this);
				if (value is Object o && map.TryGetValue(o, out Object mapped))
					f.SetValue(this, mapped);
				else if (value is Object[] array && array.Length > 0)
				{
					Array copy = (Array)array.Clone();
					for (int i = 0; i < array.Length; i++)
						if (!ReferenceEquals(array[i], null) && map.TryGetValue(array[i], out Object m)) copy.SetValue(m, i);
					f.SetValue(this, copy);
				}
			}
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Host.CancelInvokes(this); }
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 pos = position, scl = lossyScale;
				Quaternion rot = rotation;
				Attach(value);
				position = pos;
				rotation = rot;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScl = new Vector3(scl.x / ps.x, scl.y / ps.y, scl.z / ps.z);
			}
		}

		internal void Attach(Transform p)
		{
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null) p.children.Add(this);
		}

		internal Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		internal Vector3 lossyScale { get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPos, localRot, localScl);
				return parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
			}
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.localToWorldMatrix.MultiplyPoint3x4(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.localToWorldMatrix.inverse.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		/// <summary>Moves along its own axes.</summary>
		public void Translate(Vector3 translation) { position = position + rotation * translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		/// <summary>Turns by an angle in radians about a world axis through itself.</summary>
		public void RotateAround(Vector3 axis, float angle) { rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation; }

		/// <summary>Turns by an angle in radians about one of its own axes.</summary>
		public void RotateAroundLocal(Vector3 axis, float angle) { localRot = localRot * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis); }

		/// <summary>The direct children, inactive ones too, in order.</summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
