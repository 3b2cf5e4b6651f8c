// Stand-in for the Unity engine's input, cameras, colliders and rays: the host's tap shows for one
// frame, and a ray from it hits the collider of the tapped object.
using System.Linq;

namespace UnityEngine {

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {

		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input {

		static bool TapBegins {
			get { return Engine.tapped != null && Time.frameCount == Engine.tapFrame; }
		}

		public static bool GetMouseButtonDown(int button) {
			return button == 0 && TapBegins;
		}

		public static Vector3 mousePosition {
			get { return Engine.tapped == null ? Vector3.zero : Camera.WorldToScreen(Engine.tapped.transform.position); }
		}

		public static Touch[] touches {
			get {
				if (Engine.tapped == null || Time.frameCount < Engine.tapFrame || Time.frameCount > Engine.tapFrame + 1) {
					return new Touch[0];
				}
				TouchPhase phase = TapBegins ? TouchPhase.Began : TouchPhase.Ended;
				return new[] { new Touch { phase = phase, position = mousePosition } };
			}
		}

		public static int touchCount {
			get { return touches.Length; }
		}
	}

	public static class Screen {

		public static int width {
			get { return 1024; }
		}

		public static int height {
			get { return 768; }
		}
	}

	public class Camera : Behaviour {

		/// <summary>The layers the camera sees; layers are not kept, so it is every one.</summary>
		public int cullingMask = -1;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main {
			get {
				return Engine.Objects.Where(o => o.activeInHierarchy && o.tag == "MainCamera")
					.SelectMany(o => o.GetComponents<Camera>()).FirstOrDefault(c => c.enabled);
			}
		}

		internal static Vector3 WorldToScreen(Vector3 world) {
			return new Vector3(Screen.width / 2f + world.x, Screen.height / 2f + world.y, 0);
		}

		/// <summary>A ray from the screen point; a ray from the tap's point carries the tapped object.</summary>
		public Ray ScreenPointToRay(Vector3 position) {
			GameObject target = Engine.tapped != null && position == Input.mousePosition ? Engine.tapped : null;
			return new Ray(transform.position, Vector3.forward) { target = target };
		}
	}

	public struct Ray {

		public Vector3 origin;
		public Vector3 direction;
		internal GameObject target;

		public Ray(Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction;
			target = null;
		}
	}

	public struct RaycastHit {

		public Collider collider;
	}

	public static class Physics {

		/// <summary>Hits the collider of the tapped object the ray came from, if it has one.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit) {
			hit = new RaycastHit();
			if (ray.target == null || !ray.target.activeInHierarchy) {
				return false;
			}
			hit.collider = ray.target.GetComponents<Collider>().FirstOrDefault(c => c.enabled);
			return hit.collider != null;
		}

		/// <summary>As above: the tap is always near, and layers are not kept, so neither limits the hit.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) {
			return Raycast(ray, out hit);
		}
	}

	public struct Bounds {

		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size) {
			this.center = center;
			this.size = size;
		}

		public Vector3 extents {
			get { return size * 0.5f; }
		}

		public Vector3 min {
			get { return center - extents; }
		}

		public Vector3 max {
			get { return center + extents; }
		}

		public void SetMinMax(Vector3 min, Vector3 max) {
			size = max - min;
			center = min + size * 0.5f;
		}

		public bool Intersects(Bounds other) {
			return min.x <= other.max.x && max.x >= other.min.x
				&& min.y <= other.max.y && max.y >= other.min.y
				&& min.z <= other.max.z && max.z >= other.min.z;
		}
	}

	public abstract class Collider : Component {

		public bool enabled = true;
		public bool isTrigger;

		/// <summary>World bounds, from the shape scaled by the object's scale.</summary>
		public abstract Bounds bounds { get; }
	}

	public class BoxCollider : Collider {

		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds {
			get {
				Vector3 scale = transform.lossyScale;
				Vector3 s = Vector3.Scale(size, new Vector3(System.Math.Abs(scale.x), System.Math.Abs(scale.y), System.Math.Abs(scale.z)));
				return new Bounds(transform.TransformPoint(center), s);
			}
		}
	}

	public class SphereCollider : Collider {

		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		public override Bounds bounds {
			get {
				Vector3 scale = transform.lossyScale;
				float d = 2 * radius * Mathf.Max(System.Math.Abs(scale.x), Mathf.Max(System.Math.Abs(scale.y), System.Math.Abs(scale.z)));
				return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d));
			}
		}
	}
}
