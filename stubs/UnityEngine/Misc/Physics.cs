// Stand-in for Unity's Physics, RaycastHit, Collider, BoxCollider, Rigidbody, LayerMask and ParticleSystem
// (engine not available here). There is no physics scene: casts hit nothing; colliders, bodies and particle
// systems store what they are given. LayerMask knows Unity's built-in layers and gives other names the
// next free layer from 8 on, the first time they are asked for.
using System.Collections.Generic;

namespace UnityEngine {
	public struct LayerMask {
		static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};

		public int value { get; set; }

		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

		/// <summary>
		/// Unlike Unity, whose NameToLayer gives -1 for a name not set up in the project, this stub
		/// hands an unknown name the layer one above the highest layer already known (from 8 up),
		/// keeps it for later calls, and gives -1 only once that would pass 31.
		/// </summary>
		public static int NameToLayer(string layerName) {
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (layers) {
				if (layers.TryGetValue(layerName, out int layer)) return layer;
				int next = 8;
				foreach (int used in layers.Values) if (used >= next) next = used + 1;
				if (next > 31) return -1;
				layers[layerName] = next;
				return next;
			}
		}

		public static string LayerToName(int layer) {
			lock (layers) {
				foreach (var p in layers) if (p.Value == layer) return p.Key;
			}
			return "";
		}

		public static int GetMask(params string[] layerNames) {
			int mask = 0;
			foreach (var n in layerNames) {
				int layer = NameToLayer(n);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}

	public struct RaycastHit {
		public Collider collider { get; internal set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Transform transform => collider != null ? collider.transform : null;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
	}

	public class Physics {
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		/// <summary>
		/// Every Raycast, RaycastAll and Linecast here reports no hit (false, a default hit or an
		/// empty array), where Unity tests against the colliders in the scene.
		/// </summary>
		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			hitInfo = default(RaycastHit);
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			hitInfo = default(RaycastHit);
			return false;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			return new RaycastHit[0];
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			return new RaycastHit[0];
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) {
			return false;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) {
			hitInfo = default(RaycastHit);
			return false;
		}
	}

	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		/// <summary>
		/// A zero-size box at the transform position here; Unity's bounds enclose the collider's
		/// shape in world space.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class SphereCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}

	public class Rigidbody : Component {
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
	}

	public sealed class ParticleSystem : Component {
		bool playing;
		bool paused;
		bool emissionEnabled = true;

		public struct EmissionModule {
			readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system) {
				this.system = system;
			}

			public bool enabled {
				get { return system != null && system.emissionEnabled; }
				set { if (system != null) system.emissionEnabled = value; }
			}
		}

		public EmissionModule emission => new EmissionModule(this);
		public bool isPlaying => playing && !paused;
		public bool isPaused => paused;
		public bool isStopped => !playing;
		public bool isEmitting => playing && !paused && emissionEnabled;
		/// <summary>
		/// Always 0 here, Clear does nothing and every withChildren argument is ignored; Unity
		/// counts live particles, removes them on Clear and applies these calls to child systems
		/// too.
		/// </summary>
		public int particleCount => 0;

		public void Play(bool withChildren = true) {
			playing = true;
			paused = false;
		}

		public void Stop(bool withChildren = true) {
			playing = false;
			paused = false;
		}

		public void Pause(bool withChildren = true) {
			if (playing) paused = true;
		}

		public void Clear(bool withChildren = true) {
		}
	}
}
