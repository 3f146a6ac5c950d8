// Stand-in for Unity: a plain physics step (gravity, velocity, terrain ground, wheels without a tyre
// model), rays, triggers, terrain data and particle counters. No collision solver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Impulse }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1f, drag;
		public bool useGravity = true, isKinematic;
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			velocity += mode == ForceMode.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
		}

		/// <summary>
		/// Always applied as an impulse here, while Unity's default mode for this call is Force; a
		/// radius of 0 reaches no body away from the centre, while Unity then applies the full
		/// force at any distance.
		/// </summary>
		public void AddExplosionForce(float force, Vector3 explosionPosition, float radius)
		{
			var d = position - explosionPosition;
			if (d.magnitude > radius) return;
			var dir = d.magnitude < 1e-4f ? Vector3.up : d.normalized;
			AddForce(dir * force * (1 - d.magnitude / radius), ForceMode.Impulse);
		}

		/// <summary>
		/// Adds torque divided by mass straight to angular velocity, with no time step and no
		/// inertia tensor, unlike Unity's default Force mode.
		/// </summary>
		public void AddTorque(Vector3 torque) => angularVelocity += torque / mass;
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Vector3 center;
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		internal virtual float Radius => 0;
		internal Vector3 WorldCenter => transform.TransformPoint(center);
		internal bool Live => !_destroyed && enabled && gameObject.activeInHierarchy;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override float Radius => radius;
	}

	/// <summary>Taken as a sphere of its radius around its centre.</summary>
	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f, height = 2f;
		internal override float Radius => radius;
	}

	public class TerrainCollider : Collider
	{
		public TerrainData terrainData;

		internal float? HeightAt(float x, float z)
		{
			var td = terrainData;
			if (td == null) return null;
			var o = transform.position;
			float u = (x - o.x) / td.size.x, v = (z - o.z) / td.size.z;
			if (u < 0 || u > 1 || v < 0 || v > 1) return null;
			if (td._heights == null) return o.y;
			int n = td.heightmapResolution - 1;
			float fx = u * n, fz = v * n;
			int x0 = Math.Min((int)fx, n - 1), z0 = Math.Min((int)fz, n - 1);
			float tx = fx - x0, tz = fz - z0;
			float h0 = Mathf.Lerp(td._heights[z0, x0], td._heights[z0, x0 + 1], tx), h1 = Mathf.Lerp(td._heights[z0 + 1, x0], td._heights[z0 + 1, x0 + 1], tx);
			return o.y + Mathf.Lerp(h0, h1, tz) * td.size.y;
		}
	}

	public struct WheelFrictionCurve
	{
		public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness;
	}

	public class WheelCollider : Collider
	{
		public float motorTorque, brakeTorque, steerAngle, radius = 0.5f;
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1 };
		public bool isGrounded { get; internal set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
	}

	/// <summary>Raised by the host's command, as the physics engine would: it is not computed here.</summary>
	public class Collision
	{
		public Collision(Vector3 impulse, Vector3 point) { this.impulse = impulse; contacts = new[] { new ContactPoint { point = point } }; }
		public Vector3 impulse { get; }
		public ContactPoint[] contacts { get; }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		/// <summary>Braking deceleration per unit of brake torque, and the wheelbase that steering turns by.</summary>
		const float BrakeFactor = 20f, Wheelbase = 3f;
		static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

		internal static void Reset() => _touching.Clear();

		static IEnumerable<T> All<T>() where T : Component => Object.FindObjectsOfType<T>();

		static float? Ground(Vector3 p)
		{
			float? best = null;
			foreach (var t in All<TerrainCollider>())
				if (t.enabled && t.HeightAt(p.x, p.z) is float h && (best == null || h > best)) best = h;
			return best;
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
		{
			hit = default;
			float best = maxDistance;
			foreach (var c in All<Collider>())
			{
				if (!c.Live || c is WheelCollider || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				// UseGlobal skips triggers here, while in Unity it follows
				// Physics.queriesHitTriggers, which hits triggers by default.
				if (c.isTrigger && query != QueryTriggerInteraction.Collide) continue;
				float? t = c is TerrainCollider tc ? TerrainHit(tc, ray, best) : SphereHit(c, ray);
				if (t is float d && d <= best)
				{
					best = d;
					var p = ray.origin + ray.direction * d;
					hit = new RaycastHit { collider = c, point = p, distance = d, normal = c is TerrainCollider terrain ? TerrainNormal(terrain, p) : (p - c.WorldCenter).normalized };
				}
			}
			return hit.collider != null;
		}

		static float? SphereHit(Collider c, Ray ray)
		{
			var oc = ray.origin - c.WorldCenter;
			float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - c.Radius * c.Radius;
			// A ray that starts inside the sphere hits it at distance 0 here, while Unity's
			// raycasts do not detect a collider the ray starts in.
			if (q <= 0) return 0;
			float disc = b * b - q;
			if (disc < 0 || b > 0) return null;
			return -b - Mathf.Sqrt(disc);
		}

		static float? TerrainHit(TerrainCollider tc, Ray ray, float maxDistance)
		{
			float step = Mathf.Min(0.05f, maxDistance / 20f);
			for (float s = 0; s <= maxDistance; s += step)
			{
				var p = ray.origin + ray.direction * s;
				if (tc.HeightAt(p.x, p.z) is float h && p.y <= h) return s;
			}
			return null;
		}

		static Vector3 TerrainNormal(TerrainCollider tc, Vector3 p)
		{
			float h = tc.HeightAt(p.x, p.z) ?? p.y, hx = tc.HeightAt(p.x + 0.5f, p.z) ?? h, hz = tc.HeightAt(p.x, p.z + 0.5f) ?? h;
			return new Vector3(-(hx - h) / 0.5f, 1, -(hz - h) / 0.5f).normalized;
		}

		/// <summary>One physics step: bodies move, wheels push and steer, the ground holds them; then trigger events.</summary>
		internal static void Simulate(float dt)
		{
			foreach (var rb in All<Rigidbody>().ToArray())
			{
				if (rb.isKinematic) continue;
				var t = rb.transform;
				bool onGround = Ground(t.position) is float g && t.position.y <= g + 0.05f;
				if (rb.useGravity && !onGround) rb.velocity += gravity * dt;
				float steer = 0; int steered = 0;
				foreach (var w in rb.GetComponentsInChildren<WheelCollider>())
				{
					w.isGrounded = onGround && w.enabled;
					if (!w.isGrounded) continue;
					var heading = w.transform.rotation * Quaternion.Euler(0, w.steerAngle, 0) * Vector3.forward;
					rb.velocity += heading * (w.motorTorque / rb.mass * dt);
					float along = Vector3.Dot(rb.velocity, heading), brake = w.brakeTorque * BrakeFactor * dt;
					rb.velocity -= heading * (Math.Sign(along) * Mathf.Min(Math.Abs(along), brake));
					if (w.steerAngle != 0) { steer += w.steerAngle; steered++; }
				}
				if (steered > 0)
				{
					float speed = Vector3.Dot(rb.velocity, t.forward);
					var turn = Quaternion.AngleAxis(speed * Mathf.Tan(steer / steered * Mathf.Deg2Rad) / Wheelbase * Mathf.Rad2Deg * dt, t.up);
					t.rotation = turn * t.rotation;
					rb.velocity = turn * rb.velocity;
				}
				if (rb.angularVelocity.sqrMagnitude > 0)
					t.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * Mathf.Rad2Deg * dt, rb.angularVelocity) * t.rotation;
				rb.velocity *= Mathf.Clamp01(1 - rb.drag * dt);
				var p = t.position + rb.velocity * dt;
				// A body on the ground follows it down small drops instead of leaving it each step.
				if (Ground(p) is float h && (p.y < h || (onGround && rb.velocity.y <= 0 && p.y < h + 0.3f)))
				{
					p.y = h;
					if (rb.velocity.y < 0) rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
				}
				t.position = p;
			}
			Triggers();
		}

		static void Triggers()
		{
			var colliders = All<Collider>().Where(c => c.Live && !(c is WheelCollider) && !(c is TerrainCollider)).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			foreach (var trigger in colliders.Where(c => c.isTrigger))
				foreach (var other in colliders)
					if (other != trigger && !other.isTrigger && other.attachedRigidbody != null
						&& (trigger.WorldCenter - other.WorldCenter).magnitude < trigger.Radius + other.Radius)
						now.Add((trigger, other));
			foreach (var pair in _touching.Where(p => !now.Contains(p)).ToArray())
				if (!pair.Item1._destroyed) pair.Item1.SendMessage("OnTriggerExit", pair.Item2);
			foreach (var pair in now)
				pair.Item1.SendMessage(_touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", pair.Item2);
			_touching = now;
		}
	}

	public class TerrainData : Object
	{
		internal float[,] _heights;
		internal float[,,] _alphamaps;
		public int heightmapResolution = 33, alphamapResolution = 16;
		public Vector3 size = new Vector3(1000, 100, 1000);
		public int alphamapWidth => alphamapResolution;
		public int alphamapHeight => alphamapResolution;

		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			if (_heights == null) _heights = new float[heightmapResolution, heightmapResolution];
			for (int y = 0; y < heights.GetLength(0); y++)
				for (int x = 0; x < heights.GetLength(1); x++) _heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
		}

		public float[,] GetHeights(int xBase, int yBase, int width, int height)
		{
			var r = new float[height, width];
			for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) r[y, x] = _heights?[yBase + y, xBase + x] ?? 0;
			return r;
		}

		/// <summary>
		/// The x and y offsets are ignored and the whole map is replaced, while Unity writes the
		/// map at that offset.
		/// </summary>
		public void SetAlphamaps(int x, int y, float[,,] map) => _alphamaps = (float[,,])map.Clone();
		/// <summary>
		/// Returns a copy of the whole stored map whatever region is asked for, while Unity returns
		/// only the requested region.
		/// </summary>
		public float[,,] GetAlphamaps(int x, int y, int width, int height) => (float[,,])_alphamaps?.Clone();
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData;
		public Terrain leftNeighbor { get; private set; }
		public Terrain topNeighbor { get; private set; }
		public Terrain rightNeighbor { get; private set; }
		public Terrain bottomNeighbor { get; private set; }

		public void SetNeighbors(Terrain left, Terrain top, Terrain right, Terrain bottom)
		{
			leftNeighbor = left; topNeighbor = top; rightNeighbor = right; bottomNeighbor = bottom;
		}

	}

	public class ParticleSystem : Component
	{
		internal float _vx, _vy, _vz;
		internal bool _emission = true;
		public int EmitCount { get; private set; }
		public int PlayCount { get; private set; }

		public struct MinMaxCurve
		{
			public float constant;
			public static implicit operator MinMaxCurve(float value) => new MinMaxCurve { constant = value };
		}

		public struct VelocityOverLifetimeModule
		{
			internal ParticleSystem _ps;
			public MinMaxCurve x { get => _ps._vx; set => _ps._vx = value.constant; }
			public MinMaxCurve y { get => _ps._vy; set => _ps._vy = value.constant; }
			public MinMaxCurve z { get => _ps._vz; set => _ps._vz = value.constant; }
		}

		public struct EmissionModule
		{
			internal ParticleSystem _ps;
			public bool enabled { get => _ps._emission; set => _ps._emission = value; }
		}

		public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { _ps = this };
		public EmissionModule emission => new EmissionModule { _ps = this };
		/// <summary>
		/// Emit and Play only count calls, while Unity spawns and runs particles; Play's
		/// withChildren is ignored.
		/// </summary>
		public void Emit(int count) => EmitCount += count;
		public void Play(bool withChildren = true) => PlayCount++;
	}
}
