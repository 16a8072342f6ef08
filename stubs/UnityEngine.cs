// Stand-in for the Unity engine, not rebuilt: the members this project calls, and a player loop in simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine {
	public class Object {
		public string name;
		/// <summary>
		/// Returns the original itself, while Unity returns a new copy.
		/// </summary>
		public static T Instantiate<T> (T original) where T : Object => original;
		/// <summary>
		/// Empty: nothing is ever unloaded here, since LoadLevelAsync only records a name.
		/// </summary>
		public static void DontDestroyOnLoad (Object target) { }
	}

	public class GameObject : Object {
		public bool activeSelf = true;
		public Transform transform;
		List<Component> components = new List<Component> ();

		public GameObject (string name = null, params Type[] components) {
			this.name = name;
			transform = AddComponent<Transform> ();
			foreach (Type type in components)
				AddComponent (type);
		}
		public void SetActive (bool value) => activeSelf = value;
		/// <summary>
		/// Awake is called even when the object is inactive; Unity waits until it becomes active.
		/// </summary>
		public Component AddComponent (Type componentType) {
			Component component = (Component)Activator.CreateInstance (componentType);
			component.gameObject = this;
			components.Add (component);
			if (component is MonoBehaviour behaviour)
				Engine.Add (behaviour);
			return component;
		}
		public T AddComponent<T> () where T : Component => (T)AddComponent (typeof (T));
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		/// <summary>
		/// Inactive children are searched too, while Unity's default skips inactive objects.
		/// </summary>
		public T GetComponentInChildren<T> () => GetComponent<T> () ?? transform.children.Select (c => c.gameObject.GetComponentInChildren<T> ()).FirstOrDefault (c => c != null);
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();
		/// <summary>
		/// Plain fields: Unity reports localEulerAngles wrapped into 0 to 360, but here a turn of
		/// -20 stays -20.
		/// </summary>
		public Vector3 localPosition, localEulerAngles;
		public Transform parent {
			get => parentTransform;
			set { parentTransform?.children.Remove (this); parentTransform = value; value?.children.Add (this); }
		}
		public int childCount => children.Count;
		public Transform GetChild (int index) => children[index];
		public Transform Find (string path) => path.Split ('/').Aggregate (this, (t, n) => t?.children.Find (c => c.gameObject.name == n));
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine (IEnumerator routine) => Engine.Start (routine);
		public Coroutine StartCoroutine (string methodName) => StartCoroutine ((IEnumerator)Engine.Call (this, methodName));
	}

	public class Coroutine {
		internal IEnumerator routine;
		internal bool done;
	}

	public class WaitForSeconds {
		internal float until;
		public WaitForSeconds (float seconds) { until = Engine.time + seconds; }
	}

	// Only the stand-in has this: the player loop, each frame calling Start once, Update, and the ready coroutines.
	public static class Engine {
		public const float step = 0.02f;
		public static float time;
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour> ();
		static List<Coroutine> coroutines = new List<Coroutine> ();

		public static void Reset () {
			time = 0;
			behaviours.Clear ();
			started.Clear ();
			coroutines.Clear ();
			Input.pressed = Input.down = null;
			Application.platform = RuntimePlatform.Android;
			Application.quit = false;
			Application.loadedLevel = null;
		}

		public static void Run (float seconds) {
			for (float end = time + seconds - step / 2; time < end; time += step) {
				List<Coroutine> ready = coroutines.ToList ();
				Input.down = Input.pressed;
				Input.pressed = null;
				// Only the object's own activeSelf is checked, not whether its parents are active
				// as Unity requires.
				foreach (MonoBehaviour b in behaviours.ToList ().Where (b => b.enabled && b.gameObject.activeSelf)) {
					if (started.Add (b) && Call (b, "Start") is IEnumerator routine)
						Start (routine);
					Call (b, "Update");
				}
				ready.ForEach (Resume);
				coroutines.RemoveAll (c => c.done);
			}
		}

		internal static object Call (object target, string method) =>
			target.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (target, null);

		internal static void Add (MonoBehaviour behaviour) {
			behaviours.Add (behaviour);
			Call (behaviour, "Awake");
		}

		internal static Coroutine Start (IEnumerator routine) {
			Coroutine coroutine = new Coroutine { routine = routine };
			coroutines.Add (coroutine);
			Resume (coroutine);
			return coroutine;
		}

		static void Resume (Coroutine c) {
			object wait = c.routine.Current;
			if (wait is WaitForSeconds w && time < w.until || wait is Coroutine nested && !nested.done)
				return;
			c.done = !c.routine.MoveNext ();
		}
	}

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public override string ToString () => $"({x}, {y}, {z})";
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public override string ToString () => $"RGBA({r}, {g}, {b}, {a})";
	}

	public class Sprite : Object { }

	public class Material : Object {
		public Color color = new Color (1, 1, 1);
	}

	public class MeshRenderer : Component {
		public Material material = new Material ();
	}

	public class Projector : Behaviour { }

	public static class Resources {
		// Missing art: a blank asset of the type, named by its path.
		public static Object Load (string path, Type systemTypeInstance) {
			Object asset = (Object)Activator.CreateInstance (systemTypeInstance);
			asset.name = path;
			return asset;
		}
	}

	public enum RuntimePlatform { Android, LinuxPlayer }

	public static class Application {
		public static string dataPath;
		public static RuntimePlatform platform;
		// Only the stand-in has these: what the app asked for.
		public static bool quit;
		public static string loadedLevel;
		public static void Quit () => quit = true;
		/// <summary>
		/// Only records the name; no scene is loaded, unlike Unity.
		/// </summary>
		public static void LoadLevelAsync (string levelName) => loadedLevel = levelName;
	}

	public enum KeyCode { Escape }

	public static class Input {
		internal static KeyCode? pressed, down;
		// Only the stand-in has this: a key pressed now is down in the next frame.
		public static void Press (KeyCode key) => pressed = key;
		public static bool GetKeyDown (KeyCode key) => down == key;
	}

	public static class Debug {
		public static void LogError (object message) => Console.Error.WriteLine (message);
	}

	// Reads from disk: jar:file://APK!/ENTRY is the file ENTRY in the folder APK, file://PATH is PATH.
	public class WWW {
		/// <summary>
		/// Always done at construction, because the file is read synchronously; Unity's WWW
		/// downloads in the background.
		/// </summary>
		public bool isDone = true;
		public byte[] bytes = new byte[0];
		public string error;
		AssetBundle bundle;

		public WWW (string url) {
			string path = url.StartsWith ("jar:file://") ? url.Substring (11).Replace ("!/", "/") : url.Substring (7);
			try { bytes = File.ReadAllBytes (path); } catch (Exception e) { error = e.Message; }
		}
		/// <summary>
		/// The version is ignored and nothing is cached.
		/// </summary>
		public static WWW LoadFromCacheOrDownload (string url, int version) => new WWW (url);
		public AssetBundle assetBundle => bytes.Length == 0 ? null : bundle ??= new AssetBundle (Encoding.UTF8.GetString (bytes));
	}

	// A bundle here is plain text, one line per object: its path from the asset's root, then its components.
	public class AssetBundle {
		string[] lines;

		public AssetBundle (string text) { lines = text.Split ('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries); }

		public Object LoadAsset (string name) {
			GameObject root = null;
			foreach (string[] words in lines.Select (l => l.Split (' ')).Where (w => w[0].Split ('/')[0] == name)) {
				root ??= new GameObject (name);
				Transform t = root.transform;
				foreach (string part in words[0].Split ('/').Skip (1)) {
					Transform child = t.Find (part);
					if (child == null) {
						child = new GameObject (part).transform;
						child.parent = t;
					}
					t = child;
				}
				foreach (string component in words.Skip (1))
					t.gameObject.AddComponent (Type.GetType ("UnityEngine." + component));
			}
			return root;
		}

		/// <summary>
		/// Empty: unlike Unity, true does not destroy the objects already loaded from the bundle.
		/// </summary>
		public void Unload (bool unloadAllLoadedObjects) { }
	}
}

namespace UnityEngine.UI {
	public class Image : Behaviour {
		public Sprite sprite;
		public float fillAmount;
		public Color color;
	}

	public class Text : Behaviour {
		public string text;
	}
}

namespace UnityEngine.EventSystems {
	public interface IDragHandler {
		void OnDrag (PointerEventData eventData);
	}

	public class PointerEventData {
		public Vector2 delta;
	}
}
