// Part of the plain stand-in for the Unity engine (not Unity's code): rigidbodies, colliders, rays and layers; no physics is simulated.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public Vector3 centerOfMass;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;
		public bool isKinematic;
		public float mass = 1f;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		// Applies one physics step's worth of the force as a change of velocity.
		public void AddForce(Vector3 force)
		{
			velocity += force / mass * Time.fixedDeltaTime;
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			velocity += force / mass * Time.fixedDeltaTime;
		}

		public void MovePosition(Vector3 position) { this.position = position; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public struct WheelFrictionCurve
	{
		public float stiffness;
	}

	public struct WheelHit
	{
		public Vector3 point;
		public Collider collider;
	}

	public class WheelCollider : Collider
	{
		public bool isGrounded;
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1f };
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1f };
		public WheelHit groundHit;

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = groundHit;
			return isGrounded;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Collider thisCollider;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
		public GameObject gameObject;
		public ContactPoint[] contacts = new ContactPoint[0];
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
	}

	public static class Physics
	{
		// Nothing is simulated, so nothing is ever hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public struct LayerMask
	{
		static Dictionary<string, int> layers;

		static Dictionary<string, int> Layers
		{
			get
			{
				if (layers == null)
				{
					layers = new Dictionary<string, int>();
					layers["Default"] = 0;
					layers["TransparentFX"] = 1;
					layers["Ignore Raycast"] = 2;
					layers["Water"] = 4;
					layers["UI"] = 5;
				}
				return layers;
			}
		}

		// Built-in layers keep Unity's numbers; any other name gets the next free user layer (8..31), -1 once they run out.
		public static int NameToLayer(string layerName)
		{
			int layer;
			if (Layers.TryGetValue(layerName, out layer)) return layer;
			int next = 8;
			foreach (int used in Layers.Values) if (used >= next) next = used + 1;
			if (next > 31) return -1;
			Layers[layerName] = next;
			return next;
		}

		internal static void Reset()
		{
			layers = null;
		}
	}
}
