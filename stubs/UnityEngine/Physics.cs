// Stand-in for the game engine (not the engine itself): plain physics, not a physics engine.
// Bodies move by their velocity under gravity and forces, rest on top of static solid colliders,
// and report when their turned boxes start to touch triggers; rays hit the nearest collider's bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1;
		public bool isKinematic;
		public bool detectCollisions = true;
		public Vector3 centerOfMass;
		internal Vector3 force, torque;

		/// <summary>A force over the next fixed step.</summary>
		public void AddForce(Vector3 f) { force += f; }
		public void AddTorque(Vector3 t) { torque += t; }
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;
		/// <summary>The box that this collider fills in its own space; min above max when it fills none.</summary>
		internal abstract Bounds box { get; }
		/// <summary>The box in the world, along the world's axes, that holds this collider.</summary>
		public Bounds bounds { get { return box.min.x > box.max.x ? box : box.Transformed(transform.localToWorldMatrix); } }

		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.gameObject.rigidbody != null) return t.gameObject.rigidbody;
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds box { get { return new Bounds { min = center - size * 0.5f, max = center + size * 0.5f }; } }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		internal override Bounds box
		{
			get { return sharedMesh == null || sharedMesh.vertices.Length == 0 ? new Bounds { min = Vector3.one, max = Vector3.zero } : sharedMesh.bounds; }
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	public static class Physics
	{
		static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		/// <summary>The nearest active collider that the ray hits, leaving out those it starts inside.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit { distance = float.MaxValue };
			foreach (Collider c in Host.Active<Collider>())
			{
				Bounds b = c.bounds;
				if (Inside(ray.origin, b)) continue;
				if (Enter(ray, b, out float d) && d < hit.distance)
					hit = new RaycastHit { collider = c, distance = d };
			}
			return hit.collider != null;
		}

		static bool Inside(Vector3 p, Bounds b)
		{
			return p.x > b.min.x && p.x < b.max.x && p.y > b.min.y && p.y < b.max.y && p.z > b.min.z && p.z < b.max.z;
		}

		static bool Enter(Ray ray, Bounds b, out float distance)
		{
			float near = 0, far = float.MaxValue;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
			distance = 0;
			for (int i = 0; i < 3; i++)
			{
				if (lo[i] > hi[i]) return false;
				if (MathF.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				near = MathF.Max(near, MathF.Min(t1, t2));
				far = MathF.Min(far, MathF.Max(t1, t2));
			}
			distance = near;
			return near <= far;
		}

		/// <summary>
		/// Whether two colliders' boxes meet, each turned with its own transform: no axis of either
		/// box, nor a cross of one of each, keeps them apart.
		/// </summary>
		static bool Touch(Collider a, Collider b)
		{
			Vector3[] p = Turned(a), q = Turned(b);
			if (p == null || q == null) return false;
			List<Vector3> axes = new List<Vector3> { p[4], p[5], p[6], q[4], q[5], q[6] };
			for (int i = 4; i < 7; i++)
				for (int j = 4; j < 7; j++) axes.Add(Vector3.Cross(p[i], q[j]));
			foreach (Vector3 axis in axes)
			{
				if (axis.sqrMagnitude < 1e-12f) continue;
				float reach = 0;
				for (int i = 1; i < 4; i++) reach += MathF.Abs(Vector3.Dot(p[i], axis)) + MathF.Abs(Vector3.Dot(q[i], axis));
				if (MathF.Abs(Vector3.Dot(q[0] - p[0], axis)) >= reach) return false;
			}
			return true;
		}

		/// <summary>A collider's box in the world: its centre, its three half sides, then its three axes.</summary>
		static Vector3[] Turned(Collider c)
		{
			Bounds b = c.box;
			if (b.min.x > b.max.x) return null;
			Matrix4x4 m = c.transform.localToWorldMatrix;
			Vector3 half = (b.max - b.min) * 0.5f;
			Vector3 x = m.MultiplyVector(Vector3.right), y = m.MultiplyVector(Vector3.up), z = m.MultiplyVector(Vector3.forward);
			return new[] { m.MultiplyPoint3x4(b.center), x * half.x, y * half.y, z * half.z, x, y, z };
		}

		/// <summary>One fixed step: move the bodies, rest them on solid ground, then report new trigger contacts.</summary>
		internal static void Step(float dt)
		{
			List<Collider> colliders = Host.Active<Collider>();
			List<Rigidbody> bodies = Host.Active<Rigidbody>();
			foreach (Rigidbody body in bodies)
			{
				Collider own = body.gameObject.collider;
				if (!body.isKinematic)
				{
					body.velocity += (gravity + body.force / body.mass) * dt;
					body.angularVelocity += body.torque / body.mass * dt;
					body.transform.position += body.velocity * dt;
					float turn = body.angularVelocity.magnitude * dt;
					if (turn > 0) body.transform.rotation = Quaternion.AngleAxis(turn * Mathf.Rad2Deg, body.angularVelocity) * body.transform.rotation;
					if (own != null) Rest(body, own, colliders);
				}
				body.force = body.torque = Vector3.zero;
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Rigidbody body in bodies)
			{
				Collider own = body.gameObject.collider;
				if (own == null || !body.detectCollisions) continue;
				foreach (Collider trigger in colliders)
				{
					if (!trigger.isTrigger || trigger == own || IsPartOf(trigger.transform, body.transform)) continue;
					if (!Touch(own, trigger)) continue;
					now.Add((own, trigger));
					if (touching.Contains((own, trigger))) continue;
					foreach (Component c in trigger.gameObject.components.ToArray())
						if (c is MonoBehaviour b) Host.Call(b, "OnTriggerEnter", own);
					foreach (Component c in body.gameObject.components.ToArray())
						if (c is MonoBehaviour b) Host.Call(b, "OnTriggerEnter", trigger);
				}
			}
			touching = now;
		}

		static bool IsPartOf(Transform t, Transform body)
		{
			for (; t != null; t = t.parent)
				if (t == body) return true;
			return false;
		}

		/// <summary>A body in or on a static solid collider goes back on its top and loses its downward speed.</summary>
		static void Rest(Rigidbody body, Collider own, List<Collider> colliders)
		{
			Bounds b = own.bounds;
			float top = float.MinValue;
			foreach (Collider c in colliders)
			{
				if (c.isTrigger || c == own || c.attachedRigidbody != null) continue;
				Bounds s = c.bounds;
				bool across = b.min.x < s.max.x && b.max.x > s.min.x && b.min.z < s.max.z && b.max.z > s.min.z;
				if (across && b.min.y <= s.max.y + 1e-4f && b.max.y > s.min.y) top = MathF.Max(top, s.max.y);
			}
			if (top == float.MinValue) return;
			if (b.min.y < top) body.transform.position += new Vector3(0, top - b.min.y, 0);
			if (body.velocity.y < 0) body.velocity.y = 0;
		}
	}
}
