// Stand-in for the Unity engine (namespace UnityEngine): not Unity, a plain deterministic stand-in
// holding only the members that the game's scripts and the example call. No rendering, no real
// clock, no real network. EngineHost is the stand-in's own host API for the example and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		/// <summary>Copies a GameObject with its components' fields and its children.</summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject copy = EngineHost.CloneTree((GameObject)(object)original, null);
			copy.name += "(Clone)";
			EngineHost.AwakeTree(copy);
			return (T)(object)copy;
		}

		public static void Destroy(Object obj, float t = 0f)
		{
			EngineHost.timers.Add(new EngineHost.Timer { at = Time.time + t, obj = obj, destroy = true, action = () => EngineHost.DestroyNow(obj) });
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which keeps the object across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { }

		public static Object[] FindObjectsOfType(Type type)
		{
			// Searches components only, so asking for GameObject finds nothing here, unlike Unity.
			return EngineHost.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c)).ToArray();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			EngineHost.objects.Add(this);
			foreach (Type type in components.Where(t => t != typeof(RectTransform)))
				AddComponent(type);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		internal Component Attach(Component component)
		{
			component.go = this;
			components.Add(component);
			if (component is Rigidbody)
				EngineHost.bodies.Add((Rigidbody)component);
			return component;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component component = Attach((Component)Activator.CreateInstance(type));
			if (activeInHierarchy)
				EngineHost.AwakeTree(this);
			return component;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }

		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy)
				EngineHost.AwakeTree(this);
			if (was && !activeInHierarchy)
				EngineHost.StopTree(this);
		}

		public static GameObject Find(string name)
		{
			// Matches the whole name only, unlike Unity, which reads a name containing '/' as a
			// path through the hierarchy.
			return EngineHost.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		internal Component Copy() { return (Component)MemberwiseClone(); }

		public override string name
		{
			get { return go.name; }
			set { go.name = value; }
		}

		public Transform transform { get { return go.transform; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.Euler(0, 0, 0);
		public Vector3 localScale = Vector3.one;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get; private set; }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform FindChild(string name) { return children.FirstOrDefault(c => c.gameObject.name == name); }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform value)
		{
			if (parent != null)
				parent.children.Remove(this);
			parent = value;
			if (value != null)
				value.children.Add(this);
		}

		internal Vector3 lossyScale
		{
			get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			// Ignores rotation, unlike Unity; only the parents' positions and scales count. A
			// parent at (1,0,0) scaled 2 with a child at local (1,0,0) gives (3,0,0).
			get { return parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition); }
			set { localPosition = parent == null ? value : Vector3.Scale(value - parent.position, new Vector3(1 / parent.lossyScale.x, 1 / parent.lossyScale.y, 1 / parent.lossyScale.z)); }
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		public bool isActiveAndEnabled { get { return enabled && !destroyed && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { routine = routine, owner = this };
			EngineHost.coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine coroutine in EngineHost.coroutines.Where(c => c.owner == this))
				coroutine.stopped = true;
		}

		public void Invoke(string methodName, float time)
		{
			EngineHost.timers.Add(new EngineHost.Timer { at = Time.time + time, obj = this, method = methodName, action = () => EngineHost.Send(this, methodName) });
		}

		public void CancelInvoke(string methodName)
		{
			EngineHost.timers.RemoveAll(t => t.obj == this && t.method == methodName);
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done, stopped;
		internal int frame;
		internal float until;

		internal bool Ready
		{
			get
			{
				object wait = routine.Current;
				if (wait is WaitForSeconds)
					return Time.time >= until - 1e-4f;
				if (wait is Coroutine)
					return ((Coroutine)wait).done;
				if (wait is WWW)
					return EngineHost.frame > ((WWW)wait).frame;
				return EngineHost.frame > frame;
			}
		}

		internal void Step()
		{
			if (!routine.MoveNext())
			{
				done = true;
				return;
			}
			frame = EngineHost.frame;
			WaitForSeconds wait = routine.Current as WaitForSeconds;
			if (wait != null)
				until = Time.time + wait.seconds;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class HideInInspector : Attribute { }

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	}

	/// <summary>Kept as Euler angles: the scripts only build rotations with Euler and read eulerAngles.</summary>
	public struct Quaternion
	{
		Vector3 euler;
		public static Quaternion Euler(Vector3 angles) { return Euler(angles.x, angles.y, angles.z); }
		public static Quaternion Euler(float x, float y, float z) { return new Quaternion { euler = new Vector3(Wrap(x), Wrap(y), Wrap(z)) }; }
		public Vector3 eulerAngles { get { return euler; } }
		static float Wrap(float angle) { angle %= 360f; return angle < 0 ? angle + 360f : angle; }
	}

	public static class Mathf
	{
		public static float Clamp01(float t) { return t < 0 ? 0 : t > 1 ? 1 : t; }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Min(params float[] values) { return values.Min(); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 1 and reseeded by Reset, so every run draws the same numbers, unlike Unity's
		/// seed, which changes between launches.
		/// </summary>
		internal static System.Random generator = new System.Random(1);
		public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	}

	public static class Time
	{
		/// <summary>
		/// Computed from the frame count at a fixed 60 frames a second: frame 120 is 2 s, however
		/// much real time has passed.
		/// </summary>
		public static float time { get { return EngineHost.frame / 60f; } }
		public static float deltaTime { get; internal set; } = 1f / 60f;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			EngineHost.log.Add(message + "");
			Console.WriteLine(message);
		}

		public static void LogError(object message) { Log("ERROR: " + message); }
	}

	/// <summary>Kept in PlayerPrefs.txt in the working folder: read at first use, written on Save and on quit.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, int> values;
		const string File = "PlayerPrefs.txt";

		static Dictionary<string, int> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, int>();
					if (System.IO.File.Exists(File))
						foreach (string[] pair in System.IO.File.ReadAllLines(File).Select(l => l.Split('=')))
							values[pair[0]] = int.Parse(pair[1]);
				}
				return values;
			}
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static int GetInt(string key) { int value; return Values.TryGetValue(key, out value) ? value : 0; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save() { System.IO.File.WriteAllLines(File, Values.Select(p => p.Key + "=" + p.Value)); }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			// Reads only Resources/<path>.txt beside the program and gives a TextAsset whatever
			// type is asked for. Unity instead loads the asset of the given type from the
			// project's Resources folders.
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
		}

		public static void UnloadUnusedAssets() { }
	}

	public class AudioClip : Object
	{
		public int samples, frequency;
		public float length { get { return (float)samples / frequency; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f, volume = 1f;
		public bool mute, playOnAwake = true;
		public bool isPlaying { get; private set; }
		float position;

		public int timeSamples
		{
			get { return (int)position; }
			set { position = value; }
		}

		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; position = 0; }
		/// <summary>
		/// Empty body: nothing plays or is logged, unlike Unity, which plays the clip once.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }

		internal void Advance(float seconds)
		{
			if (!isPlaying || !isActiveAndEnabled)
				return;
			position += clip.frequency * pitch * seconds;
			if (position >= clip.samples)
				Stop();
		}
	}

	public class Rigidbody : Component
	{
		bool kinematic;
		public bool useGravity = true;
		internal float velocity;
		internal List<Rigidbody> contacts = new List<Rigidbody>();

		public bool isKinematic
		{
			get { return kinematic; }
			set { kinematic = value; velocity = 0; }
		}
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
	}

	public class Material : Object { }
	public class Sprite : Object { }

	public class Skybox : Behaviour
	{
		public Material material;
	}

	public class Light : Behaviour
	{
		public Color color;
		public float intensity;
	}

	public class Canvas : Behaviour
	{
		public float planeDistance;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1080, unlike Unity, which gives the width of the actual screen.
		/// </summary>
		public static int width { get { return 1080; } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return EngineHost.deviceModel; } }
	}

	public static class Handheld
	{
		public static void Vibrate() { Debug.Log("Handheld: vibrate"); }
	}

	public static class Application
	{
		/// <summary>
		/// Always "main" in this stub.
		/// </summary>
		public static string loadedLevelName { get { return "main"; } }

		public static void Quit()
		{
			Debug.Log("Application: quit");
			PlayerPrefs.Save();
			EngineHost.quit = true;
		}
	}

	/// <summary>
	/// Only four keys, unlike Unity's full set; Enum.Parse fails for any other name.
	/// </summary>
	public enum KeyCode { None, Escape, G, H }

	public static class Input
	{
		/// <summary>
		/// One key per frame: a second Key call before the frame replaces the first.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return EngineHost.keyDown == key; }
	}

	/// <summary>The network stand-in: done on the next frame; error is null while the stand-in network is online.</summary>
	public class WWW
	{
		internal int frame = EngineHost.frame;
		/// <summary>
		/// The URL is ignored and no request is made, unlike Unity. The answer counts as done once
		/// a later frame begins.
		/// </summary>
		public WWW(string url) { }
		public string error { get { return EngineHost.offline ? "stand-in network offline" : null; } }
	}

	/// <summary>
	/// The stand-in's host API, for the example and the tests: loads a scene, runs frames of 1/60 s
	/// (FixedUpdate and physics every 0.02 s), presses keys, sends focus, sets the device model, takes
	/// the network offline and resets every static field between runs.
	/// </summary>
	public static class EngineHost
	{
		internal class Timer
		{
			public float at;
			public Object obj;
			public string method;
			public bool destroy;
			public Action action;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Rigidbody> bodies = new List<Rigidbody>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Timer> timers = new List<Timer>();
		internal static int frame;
		internal static KeyCode keyDown;
		static KeyCode keyNext;
		static int fixedSteps;
		static bool loading;
		static readonly Dictionary<FieldInfo, object> initial = new Dictionary<FieldInfo, object>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static List<string> log = new List<string>();
		public static string deviceModel = "PC";
		public static bool offline, quit;

		/// <summary>Every static field of the game and the stand-ins back to its first value: a new launch.</summary>
		public static void Reset()
		{
			if (initial.Count == 0)
				foreach (FieldInfo field in typeof(EngineHost).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
					.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Where(f => !f.IsLiteral && !f.IsInitOnly))
					initial[field] = Fresh(field.GetValue(null));
			foreach (KeyValuePair<FieldInfo, object> field in initial)
				field.Key.SetValue(null, Fresh(field.Value));
			Random.generator = new System.Random(1);
		}

		static object Fresh(object value)
		{
			if (value is Array)
				return ((Array)value).Clone();
			return value is ICollection ? Activator.CreateInstance(value.GetType()) : value;
		}

		/// <summary>Builds a scene as a scene load does: no Awake while its objects and inspector values are set, then Awake on every active one.</summary>
		public static void Load(Action build)
		{
			Reset();
			loading = true;
			build();
			loading = false;
			foreach (GameObject root in objects.Where(g => g.transform.parent == null).ToList())
				AwakeTree(root);
		}

		public static void Run(float seconds)
		{
			for (int i = Mathf.RoundToInt(seconds * 60); i > 0 && !quit; i--)
				Frame();
		}

		public static void Key(KeyCode key) { keyNext = key; }

		/// <summary>The object of that name, active or not.</summary>
		public static GameObject Named(string name) { return objects.FirstOrDefault(g => g.name == name); }

		public static void Focus(bool focus)
		{
			foreach (MonoBehaviour behaviour in Live())
				Send(behaviour, "OnApplicationFocus", focus);
		}

		static void Frame()
		{
			frame++;
			keyDown = keyNext;
			keyNext = KeyCode.None;
			foreach (AudioSource source in objects.SelectMany(g => g.components).OfType<AudioSource>().ToList())
				source.Advance(1f / 60f);
			foreach (MonoBehaviour behaviour in Live().Where(b => !b.started))
			{
				behaviour.started = true;
				Send(behaviour, "Start");
			}
			Time.deltaTime = 0.02f;
			while ((fixedSteps + 1) * 0.02f <= Time.time + 1e-4f)
			{
				fixedSteps++;
				foreach (MonoBehaviour behaviour in Live())
					Send(behaviour, "FixedUpdate");
				Physics();
			}
			Time.deltaTime = 1f / 60f;
			foreach (MonoBehaviour behaviour in Live().Where(b => b.started))
				Send(behaviour, "Update");
			foreach (Coroutine coroutine in coroutines.ToList())
				if (!coroutine.done && !coroutine.stopped && coroutine.Ready)
					coroutine.Step();
			coroutines.RemoveAll(c => c.done || c.stopped);
			foreach (Timer timer in timers.Where(t => t.at <= Time.time + 1e-4f).OrderBy(t => t.destroy).ToList())
				if (timers.Remove(timer) && (timer.obj == null || !timer.obj.destroyed))
					timer.action();
		}

		/// <summary>Runs an action on the next frame (the stand-ins' answers).</summary>
		public static void NextFrame(Action action)
		{
			timers.Add(new Timer { at = Time.time + 1f / 60f, action = action });
		}

		static List<MonoBehaviour> Live()
		{
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
		}

		internal static void Send(Component target, string message, params object[] args)
		{
			string key = target.GetType().FullName + "." + message;
			MethodInfo method;
			if (!methods.TryGetValue(key, out method))
				methods[key] = method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null);
			if (method != null)
				method.Invoke(target, args);
		}

		internal static void AwakeTree(GameObject go)
		{
			if (loading || !go.activeInHierarchy)
				return;
			foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
			{
				behaviour.awoken = true;
				Send(behaviour, "Awake");
			}
			foreach (Transform child in go.transform)
				AwakeTree(child.gameObject);
		}

		internal static void StopTree(GameObject go)
		{
			foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>())
				behaviour.StopAllCoroutines();
			foreach (Transform child in go.transform)
				StopTree(child.gameObject);
		}

		internal static GameObject CloneTree(GameObject source, Transform parent)
		{
			GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			copy.active = source.active;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.SetParent(parent);
			foreach (Component component in source.components.Skip(1))
			{
				Component clone = component.Copy();
				if (clone is MonoBehaviour)
					((MonoBehaviour)clone).awoken = ((MonoBehaviour)clone).started = false;
				if (clone is Rigidbody)
					((Rigidbody)clone).contacts = new List<Rigidbody>();
				copy.Attach(clone);
			}
			foreach (Transform child in source.transform)
				CloneTree(child.gameObject, copy.transform);
			return copy;
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go == null)
			{
				obj.destroyed = true;
				((Component)obj).gameObject.components.Remove((Component)obj);
				return;
			}
			StopTree(go);
			go.transform.SetParent(null);
			MarkDestroyed(go);
		}

		static void MarkDestroyed(GameObject go)
		{
			foreach (Component component in go.components)
			{
				Send(component, "OnDestroy");
				component.destroyed = true;
			}
			go.destroyed = true;
			objects.Remove(go);
			bodies.RemoveAll(b => b.gameObject == go);
			foreach (Transform child in go.transform)
				MarkDestroyed(child.gameObject);
		}

		/// <summary>Gravity on bodies that are not kinematic; they land on the top of any other body's box.</summary>
		static void Physics()
		{
			List<Rigidbody> live = bodies.Where(b => b.gameObject.activeInHierarchy).ToList();
			foreach (Rigidbody body in live.Where(b => !b.isKinematic && b.useGravity))
			{
				// Only vertical motion of boxes built from position and scale, unlike Unity's
				// physics; rotation and side contacts count for nothing. Each 0.02 s step adds
				// -0.1962 to velocity, so a body falling from rest drops 0.003924 in its first
				// step.
				Vector3 at = body.transform.position, half = Vector3.Scale(body.transform.lossyScale, new Vector3(.5f, .5f, .5f));
				body.velocity -= 9.81f * 0.02f;
				float y = at.y + body.velocity * 0.02f;
				List<Rigidbody> under = live.Where(o => o != body && Overlap(body, o)).ToList();
				float[] landed = under.Select(o => Top(o)).Where(top => at.y - half.y >= top - 0.01f && y - half.y <= top).ToArray();
				List<Rigidbody> contacts = new List<Rigidbody>();
				if (landed.Length > 0)
				{
					float top = landed.Max();
					y = top + half.y;
					body.velocity = 0;
					contacts = under.Where(o => Math.Abs(Top(o) - top) < 0.01f).ToList();
				}
				body.transform.position = new Vector3(at.x, y, at.z);
				List<Rigidbody> began = contacts.Except(body.contacts).ToList();
				body.contacts = contacts;
				foreach (Rigidbody other in began)
				{
					foreach (MonoBehaviour behaviour in body.gameObject.components.OfType<MonoBehaviour>().ToList())
						Send(behaviour, "OnCollisionEnter", new Collision { gameObject = other.gameObject });
					foreach (MonoBehaviour behaviour in other.gameObject.components.OfType<MonoBehaviour>().ToList())
						Send(behaviour, "OnCollisionEnter", new Collision { gameObject = body.gameObject });
				}
			}
		}

		static float Top(Rigidbody body)
		{
			return body.transform.position.y + body.transform.lossyScale.y / 2;
		}

		static bool Overlap(Rigidbody a, Rigidbody b)
		{
			Vector3 pa = a.transform.position, pb = b.transform.position, sa = a.transform.lossyScale, sb = b.transform.lossyScale;
			return Math.Abs(pa.x - pb.x) < (Math.Abs(sa.x) + Math.Abs(sb.x)) / 2 && Math.Abs(pa.z - pb.z) < (Math.Abs(sa.z) + Math.Abs(sb.z)) / 2;
		}
	}
}
