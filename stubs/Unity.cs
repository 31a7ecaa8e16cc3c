// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.UI): only the
// members that the game's scripts call, and Engine, the host's side. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine
{
	/// <summary>The host's side: scene code, objects and frames at a fixed time step.</summary>
	public static class Engine
	{
		public const float deltaTime = 0.02f;
		public static float time;
		public static int frameCount, activeScene;
		public static List<Action> scenes = new List<Action>();
		public static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroying = new List<Object>();
		internal static List<(MonoBehaviour owner, IEnumerator routine, int frame, float time)> coroutines = new List<(MonoBehaviour, IEnumerator, int, float)>();
		internal static int loading = -1;

		public static void Reset()
		{
			objects.ForEach(o => o.Kill());
			objects.Clear();
			coroutines.Clear();
			Application.quit = false;
		}

		public static void Load(int scene)
		{
			objects.Where(o => !o.kept).ToList().ForEach(o => { o.Kill(); objects.Remove(o); });
			activeScene = scene;
			scenes[scene]();
		}

		public static void Frame()
		{
			var live = objects.Where(o => o.activeInHierarchy).ToList();
			foreach (var b in live.SelectMany(o => o.comps.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList())
			{
				if (!b.started) { b.started = true; b.Call("Start"); }
				b.Call("Update");
			}
			foreach (var c in live.SelectMany(o => o.comps).OfType<Behaviour>().ToList())
				if (c.enabled) c.Tick();
			foreach (var c in coroutines.ToList())
				if (c.owner.destroyed) coroutines.Remove(c);
				else if (frameCount >= c.frame && time >= c.time) { coroutines.Remove(c); Step(c.owner, c.routine); }
			frameCount++;
			time += deltaTime;
			destroying.ForEach(o => { o.Kill(); objects.Remove(o as GameObject); });
			destroying.Clear();
			if (loading >= 0) { Load(loading); loading = -1; }
			Input.Clear();
		}

		internal static void Step(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
				coroutines.Add((owner, routine, frameCount + 1, routine.Current is WaitForSeconds w ? time + w.seconds : 0));
		}
	}

	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) => o != null && !o.destroyed;

		/// <summary>
		/// Destroying a Component here only marks it destroyed and leaves it in its GameObject's
		/// list, where GetComponent still finds it; Unity removes the component.
		/// </summary>
		public static void Destroy(Object o) => Engine.destroying.Add(o);

		public static void DontDestroyOnLoad(Object o) => ((o as GameObject) ?? ((Component)o).gameObject).kept = true;

		internal virtual void Kill() => destroyed = true;
	}

	public class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal bool active = true, kept;
		public Transform transform;
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>setup plays the part of the inspector's values, which are in place before Awake.</summary>
		public T AddComponent<T>(Action<T> setup = null) where T : Component, new()
		{
			var c = new T { gameObject = this, name = name };
			comps.Add(c);
			// Awake runs right after setup even when the object is inactive; Unity holds Awake
			// back until the object first becomes active.
			setup?.Invoke(c);
			(c as MonoBehaviour)?.Call("Awake");
			return c;
		}

		public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();

		public void SetActive(bool value) => active = value;

		public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name && o.activeInHierarchy);

		/// <summary>
		/// A message nothing receives is dropped silently here; Unity's default SendMessage logs an
		/// error when there is no receiver.
		/// </summary>
		public void SendMessage(string method) => comps.OfType<MonoBehaviour>().ToList().ForEach(b => b.Call(method));

		internal override void Kill()
		{
			base.Kill();
			SendMessage("OnDestroy");
			comps.ForEach(c => c.destroyed = true);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;

		internal virtual void Tick() { }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
			?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);

		public void StartCoroutine(IEnumerator routine) => Engine.Step(this, routine);

		public void StopCoroutine(IEnumerator routine) => Engine.coroutines.RemoveAll(c => c.routine == routine);
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation;
		public Transform parent;
		public Vector3 eulerAngles => rotation.eulerAngles;
	}

	public struct Vector2
	{
		public static Vector2 zero => new Vector2();

		/// <summary>
		/// x and y are dropped in this stub; Unity's Vector2 keeps them.
		/// </summary>
		public Vector2(float x, float y) { }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public float magnitude => MathF.Sqrt(Dot(this, this));
		public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
	}

	/// <summary>Euler angles in degrees, applied z, then x, then y.</summary>
	public struct Quaternion
	{
		public Vector3 eulerAngles;

		public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			var e = q.eulerAngles * (MathF.PI / 180);
			v = new Vector3(v.x * MathF.Cos(e.z) - v.y * MathF.Sin(e.z), v.x * MathF.Sin(e.z) + v.y * MathF.Cos(e.z), v.z);
			v = new Vector3(v.x, v.y * MathF.Cos(e.x) - v.z * MathF.Sin(e.x), v.y * MathF.Sin(e.x) + v.z * MathF.Cos(e.x));
			return new Vector3(v.x * MathF.Cos(e.y) + v.z * MathF.Sin(e.y), v.y, v.z * MathF.Cos(e.y) - v.x * MathF.Sin(e.y));
		}
	}

	public static class Mathf
	{
		/// <summary>
		/// Math.Clamp throws when min is greater than max; Unity's Mathf.Clamp returns a value
		/// without throwing.
		/// </summary>
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		public static int Range(int min, int max) => random.Next(min, max);
	}

	public struct Rect
	{
		public float width, height;

		/// <summary>
		/// Only width and height are kept; Unity's Rect also stores x and y.
		/// </summary>
		public Rect(float x, float y, float width, float height) { this.width = width; this.height = height; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction * (1 / direction.magnitude); }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	/// <summary>A sphere of radius around the object's position.</summary>
	public class Collider : Component
	{
		public float radius = 1;
	}

	public class Rigidbody : Component
	{
		public bool freezeRotation;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1)
		{
			hit = new RaycastHit { distance = maxDistance };
			foreach (var c in Engine.objects.Where(o => o.activeInHierarchy && (layerMask >> o.layer & 1) == 1).SelectMany(o => o.comps.OfType<Collider>()))
			{
				var o = ray.origin - c.transform.position;
				float b = Vector3.Dot(o, ray.direction), d = b * b - Vector3.Dot(o, o) + c.radius * c.radius;
				float t = d < 0 ? -1 : -b - MathF.Sqrt(d) >= 0 ? -b - MathF.Sqrt(d) : -b + MathF.Sqrt(d);
				if (t >= 0 && t <= hit.distance) hit = new RaycastHit { collider = c, distance = t };
			}
			return hit.collider != null;
		}
	}

	/// <summary>A perspective camera; screen points are pixels from the bottom left.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public int pixelWidth = 800, pixelHeight = 600;

		/// <summary>
		/// The first camera on an active object wins here, whether or not it is enabled and without
		/// checking a tag; Unity gives the first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main => Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

		public Ray ScreenPointToRay(Vector3 point)
		{
			float half = pixelHeight / 2f, scale = MathF.Tan(fieldOfView * MathF.PI / 360) / half;
			var direction = new Vector3((point.x - pixelWidth / 2f) * scale, (point.y - half) * scale, 1);
			return new Ray(transform.position, transform.rotation * direction);
		}
	}

	public enum KeyCode { None, Escape }

	public enum TouchPhase { Began, Moved }

	public struct Touch
	{
		public TouchPhase phase;
	}

	/// <summary>Set by the host for one frame.</summary>
	public static class Input
	{
		public static bool mouseDown;
		public static Vector3 mousePosition;
		public static KeyCode keyDown;
		public static Touch[] touches = new Touch[0];
		public static float mouseX, mouseY;

		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetKeyDown(KeyCode key) => key == keyDown;
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
		public static float GetAxis(string axis) => axis == "Mouse X" ? mouseX : axis == "Mouse Y" ? mouseY : 0;

		public static void Clear()
		{
			mouseDown = false;
			keyDown = KeyCode.None;
			touches = new Touch[0];
			mouseX = mouseY = 0;
		}
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };
	}

	public class AnimationClip : Object
	{
		public float length;
		public bool loop;
		public (float time, string functionName)[] events = { };

		internal void Send(GameObject target, float from, float to)
		{
			foreach (var e in events)
				if (e.time > from && e.time <= to) target.SendMessage(e.functionName);
		}
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1, time;
		public bool playing;
	}

	/// <summary>Plays its first clip; speed 0 holds it without ending it.</summary>
	public class Animation : Behaviour
	{
		public List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name] => states.Find(s => s.name == name);

		public void AddClip(AnimationClip clip, string name) => states.Add(new AnimationState { clip = clip, name = name });

		public bool Play()
		{
			states[0].time = 0;
			return states[0].playing = true;
		}

		internal override void Tick()
		{
			foreach (var s in states.Where(s => s.playing))
			{
				float from = s.time;
				s.time += s.speed * Engine.deltaTime;
				s.clip.Send(gameObject, from, s.time);
				if (s.time >= s.clip.length)
				{
					s.playing = s.clip.loop;
					s.time = s.clip.loop ? s.time - s.clip.length : s.clip.length;
				}
			}
		}
	}

	/// <summary>Its clip loops while the bool named playWhile is set.</summary>
	public class Animator : Behaviour
	{
		public AnimationClip clip;
		public string playWhile;
		public float time;
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) => bools[name] = value;

		public bool GetBool(string name) => bools.GetValueOrDefault(name);

		internal override void Tick()
		{
			if (clip == null || !GetBool(playWhile)) { time = 0; return; }
			float from = time;
			time += Engine.deltaTime;
			clip.Send(gameObject, from, time);
			if (time >= clip.length) time = 0;
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		float until;

		public bool isPlaying => clip != null && until > Engine.time;

		public void Play() => until = Engine.time + (clip?.length ?? 0);

		public void Stop() => until = 0;
	}

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static bool quit;

		/// <summary>
		/// Quit only sets a flag that the host's input loop reads; a Unity player closes.
		/// </summary>
		public static void Quit() => quit = true;

		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
	}

	public static class SystemInfo
	{
		public static string deviceModel = "PC";
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);

		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	public class WWW
	{
		static readonly HttpClient http = new HttpClient();
		readonly Task<byte[]> download;

		public WWW(string url) => download = Task.Run(() => url.StartsWith("file://") ? File.ReadAllBytesAsync(new Uri(url).LocalPath) : http.GetByteArrayAsync(url));

		public bool isDone => download.IsCompleted;
		public string error => download.IsFaulted ? download.Exception.InnerException.Message : null;
		public byte[] bytes => download.Result;

		public void LoadImageIntoTexture(Texture2D texture)
		{
			// Only the image's size is copied into the texture; Unity also loads the pixels.
			var image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
			texture.width = image.Width;
			texture.height = image.Height;
		}
	}

	public enum TextureFormat { RGBA32 }

	public class Texture2D : Object
	{
		public int width, height;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		/// <summary>
		/// format and mipChain are ignored here; Unity uses them when it creates the texture.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;

		/// <summary>
		/// The pivot is ignored in this stub; Unity's Sprite keeps it.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
	}

	public class HideInInspector : Attribute { }

	public class SerializeField : Attribute { }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
	}

	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) => Engine.loading = sceneBuildIndex;

		public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
	}
}

namespace UnityEngine.UI
{
	public class Button : Behaviour
	{
		public Action onClick;
	}
}
