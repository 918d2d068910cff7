// Stand-in for the Unity engine (not rebuilt): the few types the game calls, and a headless
// frame loop (Engine) that the host and the tests drive in Unity's place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static void Destroy(Object obj)
		{
			// Only a GameObject is handled, and it leaves the scene at once. Unity defers
			// destruction to the end of the frame and also destroys components passed to Destroy,
			// which this stub ignores.
			if (obj is GameObject go)
			{
				go.destroyed = true;
				Engine.live.Remove(go);
			}
		}

		/// <summary>
		/// Clones the GameObject and its components into the running scene; each clone is awake.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = (GameObject)original;
			// The rotation argument is ignored, and each component is a shallow MemberwiseClone,
			// so reference fields such as a list are shared with the source. Unity applies the
			// rotation and gives the clone its own copies of serialized fields.
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.tag = source.tag;
			copy.activeSelf = source.activeSelf;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.position = position;
			foreach (Component c in source.components.Where(c => !(c is Transform)))
			{
				copy.Add(c.CloneFor(copy));
			}
			return copy;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf = true;
		internal bool destroyed;
		internal readonly List<Component> components = new List<Component>();
		public Transform transform;

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool live)
		{
			this.name = name;
			if (live)
			{
				Engine.live.Add(this);
			}
			transform = AddComponent<Transform>();
		}

		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)Add(new T());
		}

		internal Component Add(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (Engine.live.Contains(this))
			{
				// Awake runs as soon as a component is added to a live object, even while
				// activeSelf is false; Unity waits until the GameObject is active.
				Engine.Call(c, "Awake");
			}
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject cube = new GameObject(type.ToString());
			cube.AddComponent<Renderer>();
			cube.AddComponent<BoxCollider>();
			return cube;
		}
	}

	public enum PrimitiveType { Cube }

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Camera camera { get { return gameObject.GetComponent<Camera>(); } }

		internal Component CloneFor(GameObject go)
		{
			Component c = (Component)MemberwiseClone();
			c.gameObject = go;
			return c;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Runs the routine to its first yield; Engine.Step resumes it when its wait is over.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Resume(new Engine.Routine { owner = this, body = routine });
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Vector3 forward = new Vector3(0, 0, 1);
		public Vector3 right = new Vector3(1, 0, 0);
		public Vector3 up = new Vector3(0, 1, 0);

		public void LookAt(Transform target)
		{
			forward = (target.position - position).normalized;
			right = Vector3.Cross(new Vector3(0, 1, 0), forward).normalized;
			up = Vector3.Cross(forward, right);
		}
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class BoxCollider : Component
	{
	}

	public class CharacterController : Component
	{
		public void Move(Vector3 motion)
		{
			// No collision is tested and nothing is returned, unlike Unity's
			// CharacterController.Move, which stops at colliders and returns collision flags.
			transform.position = transform.position + motion;
		}
	}

	/// <summary>
	/// A perspective camera over a fixed screen; fieldOfView is vertical, in degrees.
	/// </summary>
	public class Camera : Behaviour
	{
		public const float ScreenWidth = 1280, ScreenHeight = 720;
		public float fieldOfView = 60;

		public static Camera main
		{
			get { return Engine.live.Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(); }
		}

		private float Slope { get { return (float)Math.Tan(fieldOfView * Math.PI / 360); } }

		public Ray ScreenPointToRay(Vector3 pixel)
		{
			float x = (pixel.x / ScreenWidth * 2 - 1) * Slope * ScreenWidth / ScreenHeight;
			float y = (pixel.y / ScreenHeight * 2 - 1) * Slope;
			return new Ray(transform.position, (transform.forward + transform.right * x + transform.up * y).normalized);
		}

		public Vector3 WorldToScreenPoint(Vector3 point)
		{
			Vector3 d = point - transform.position;
			float z = Vector3.Dot(d, transform.forward);
			float x = Vector3.Dot(d, transform.right) / (z * Slope * ScreenWidth / ScreenHeight);
			float y = Vector3.Dot(d, transform.up) / (z * Slope);
			return new Vector3((x + 1) / 2 * ScreenWidth, (y + 1) / 2 * ScreenHeight, z);
		}
	}

	/// <summary>
	/// No sound device: a source records what it was asked to play, for the host to show.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public readonly List<string> played = new List<string>();

		public void Play()
		{
			played.Add(clip.name);
		}

		public void PlayOneShot(AudioClip shot)
		{
			played.Add(shot.name);
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class Material : Object
	{
		public Material(string name) { this.name = name; }
	}

	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public static class RenderSettings
	{
		public static Material skybox;
	}

	public static class Application
	{
		public static bool hasQuit;

		public static void Quit()
		{
			// OnApplicationQuit is called on every live behaviour, active or not, and the process
			// keeps running; Unity ends the player, while here only code that checks hasQuit
			// stops.
			foreach (Component c in Engine.Behaviours())
			{
				Engine.Call(c, "OnApplicationQuit");
			}
			hasQuit = true;
		}
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime;
	}

	public static class Random
	{
		private static readonly System.Random generator = new System.Random();

		public static int Range(int min, int max)
		{
			return generator.Next(min, max);
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input
	{
		internal static readonly List<Touch> touches = new List<Touch>();
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Transform transform;
	}

	public static class Physics
	{
		/// <summary>
		/// The nearest live, active box (localScale around position) that the ray enters.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float nearest = float.MaxValue;
			foreach (GameObject go in Engine.live.Where(g => g.activeSelf && g.GetComponent<BoxCollider>() != null))
			{
				// Because enter starts at 0, a ray whose origin lies inside a box reports that
				// box; Unity's Physics.Raycast does not detect colliders the ray starts inside.
				float enter = 0, exit = float.MaxValue;
				Vector3 centre = go.transform.position, half = go.transform.localScale * .5f;
				float[] o = { ray.origin.x - centre.x, ray.origin.y - centre.y, ray.origin.z - centre.z };
				float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
				float[] h = { half.x, half.y, half.z };
				for (int i = 0; i < 3; i++)
				{
					if (Math.Abs(d[i]) < 1e-9f)
					{
						if (Math.Abs(o[i]) > h[i]) exit = -1;
						continue;
					}
					float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
					enter = Math.Max(enter, Math.Min(t1, t2));
					exit = Math.Min(exit, Math.Max(t1, t2));
				}
				if (enter <= exit && enter < nearest)
				{
					nearest = enter;
					hit.transform = go.transform;
				}
			}
			return hit.transform != null;
		}
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float k) { return new Vector3(a.x * k, a.y * k, a.z * k); }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		/// <summary>
		/// A zero vector gives NaN components here, whereas Unity's normalized returns a zero
		/// vector.
		/// </summary>
		public Vector3 normalized { get { return this * (1 / (float)Math.Sqrt(Dot(this, this))); } }
		public override string ToString() { return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		/// <summary>
		/// Rotates about z, then x, then y, by the given degrees.
		/// </summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			return Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);
		}

		private static Quaternion Axis(float x, float y, float z, float degrees)
		{
			float s = (float)Math.Sin(degrees * Math.PI / 360), c = (float)Math.Cos(degrees * Math.PI / 360);
			return new Quaternion(x * s, y * s, z * s, c);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x, a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public class WaitForSeconds
	{
		public readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// The frame loop that Unity runs: Awake on adding, Start before the first Update, Update
	/// each frame while active, coroutines resumed once their wait has passed in game time. An
	/// exception from a behaviour is printed and kept, and the frame goes on.
	/// </summary>
	public static class Engine
	{
		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public float due;
		}

		internal static readonly List<GameObject> live = new List<GameObject>();
		private static readonly List<Routine> routines = new List<Routine>();
		private static readonly HashSet<Component> started = new HashSet<Component>();
		public static readonly List<Exception> exceptions = new List<Exception>();

		/// <summary>
		/// Empties the scene and the clock, for a new scene in the same process.
		/// </summary>
		public static void Reset()
		{
			live.Clear();
			routines.Clear();
			started.Clear();
			exceptions.Clear();
			Input.touches.Clear();
			Time.time = 0;
			Application.hasQuit = false;
		}

		public static IEnumerable<GameObject> Objects { get { return live.ToList(); } }

		/// <summary>
		/// A prefab asset: outside the running scene, so its behaviours never run.
		/// </summary>
		public static GameObject Prefab(string name)
		{
			return new GameObject(name, false);
		}

		/// <summary>
		/// Runs one frame of the given length; touches given here are Began touches of this frame.
		/// </summary>
		public static void Step(float deltaTime, params Vector2[] touchPositions)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			// Each touch exists only in its own frame, as Began, and is cleared after Update;
			// Unity keeps a touch across frames through Moved, Stationary and Ended.
			Input.touches.AddRange(touchPositions.Select(p => new Touch { phase = TouchPhase.Began, position = p }));
			List<Component> running = Behaviours().Where(c => c.gameObject.activeSelf && ((Behaviour)c).enabled).ToList();
			foreach (Component c in running.Where(c => started.Add(c)))
			{
				Call(c, "Start");
			}
			foreach (Component c in running.Where(c => !c.gameObject.destroyed))
			{
				Call(c, "Update");
			}
			Input.touches.Clear();
			foreach (Routine r in routines.ToList())
			{
				routines.Remove(r);
				// Routines of a deactivated GameObject keep running here; Unity stops them when
				// the GameObject is deactivated.
				if (!r.owner.gameObject.destroyed && Time.time >= r.due)
				{
					Resume(r);
				}
				else if (!r.owner.gameObject.destroyed)
				{
					routines.Add(r);
				}
			}
		}

		internal static IEnumerable<Component> Behaviours()
		{
			return live.ToList().SelectMany(g => g.components).Where(c => c is MonoBehaviour).ToList();
		}

		internal static void Resume(Routine r)
		{
			try
			{
				if (r.body.MoveNext())
				{
					WaitForSeconds wait = r.body.Current as WaitForSeconds;
					r.due = Time.time + (wait == null ? 0 : wait.seconds);
					routines.Add(r);
				}
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		internal static void Call(Component c, string method)
		{
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null || !(c is MonoBehaviour))
			{
				return;
			}
			try
			{
				m.Invoke(c, null);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
		}

		private static void Report(Exception e)
		{
			exceptions.Add(e);
			Console.Error.WriteLine("exception: " + e.GetType().Name + ": " + e.Message);
		}
	}
}
