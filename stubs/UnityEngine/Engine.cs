// Stand-in for the Unity engine's loop and its static services. Engine is the stand-in's own: the
// host registers a builder for each level (what a scene holds), loads one and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Routine { public MonoBehaviour owner; public IEnumerator body; public float wakeAt; public int frame; }

		internal static List<GameObject> scene = new List<GameObject>();
		internal static List<(Object obj, float at)> destroys = new List<(Object, float)>();
		internal static List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		internal static List<Routine> routines = new List<Routine>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static bool loading;
		internal static int pendingLevel = -1;
		static Dictionary<int, Action> levels = new Dictionary<int, Action>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static int frame;

		public static GameObject[] objects { get { return scene.ToArray(); } }

		public static void Level(int index, Action builder) { levels[index] = builder; }

		// Takes an object out of the scene, as a prefab, and serves it to Resources.Load under the path.
		public static GameObject Prefab(GameObject go, string path = null)
		{
			Walk(go, g => scene.Remove(g));
			if (path != null) resources[path] = go;
			return go;
		}

		// Clears the scene and builds the level; Awake and OnEnable run once it is built, as for a
		// loaded scene. Static fields keep their values.
		public static void LoadLevel(int index)
		{
			foreach (GameObject go in scene.ToArray()) Remove(go);
			destroys.Clear();
			invokes.Clear();
			routines.Clear();
			pendingLevel = -1;
			loading = true;
			levels[index]();
			loading = false;
			foreach (GameObject go in scene.ToArray())
				if (go.transform.parent == null) Awaken(go);
		}

		// One frame of 1/targetFrameRate seconds.
		public static void Step()
		{
			// Each step lasts a fixed 1/targetFrameRate seconds, or 1/60 when that is unset,
			// instead of Unity's measured frame time; vSyncCount is not consulted.
			Time.deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
			foreach (Behaviour b in Live())
				if (!b.started && Runs(b)) { b.started = true; Call(b, "Start"); }
			foreach (Behaviour b in Live())
				if (b.started && Runs(b)) Call(b, "Update");
			foreach (Routine r in routines.ToArray())
				if (!r.owner || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
				else if (frame > r.frame && Time.time >= r.wakeAt) Advance(r);
			foreach (var i in invokes.ToArray())
				if (!i.owner || Time.time >= i.at) { invokes.Remove(i); if (i.owner) Call(i.owner, i.method); }
			GUI.labels.Clear();
			foreach (Behaviour b in Live())
				if (b.started && Runs(b)) Call(b, "OnGUI");
			foreach (var d in destroys.ToArray())
				if (Time.time >= d.at) { destroys.Remove(d); Remove(d.obj); }
			frame++;
			Time.time += Time.deltaTime;
			Input.mouseDown = Input.mouseUp = false;
			Input.touches.Clear();
			if (pendingLevel >= 0) LoadLevel(pendingLevel);
		}

		static List<Behaviour> Live()
		{
			return scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Behaviour>()).ToList();
		}

		static bool Runs(Behaviour b) { return b && b.enabled && b.gameObject.activeInHierarchy; }

		internal static object Call(object target, string method)
		{
			Type type = target.GetType();
			if (!methods.TryGetValue((type, method), out MethodInfo m))
				methods[(type, method)] = m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			return m?.Invoke(target, null);
		}

		internal static void Advance(Routine r)
		{
			if (r.body.MoveNext())
			{
				r.wakeAt = Time.time + ((r.body.Current as WaitForSeconds)?.seconds ?? 0);
				r.frame = frame;
				if (!routines.Contains(r)) routines.Add(r);
			}
			else routines.Remove(r);
		}

		internal static void Walk(GameObject go, Action<GameObject> action)
		{
			action(go);
			foreach (Transform child in go.transform.children.ToArray()) Walk(child.gameObject, action);
		}

		// Awake once, then OnEnable, for the behaviours of an object that is now active in the scene.
		internal static void Awaken(GameObject go)
		{
			if (loading || !scene.Contains(go)) return;
			Walk(go, g => { if (g.activeInHierarchy) foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray()) Wake(b); });
		}

		internal static void Wake(Behaviour b)
		{
			if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			if (b.enabled) Call(b, "OnEnable");
		}

		internal static void Remove(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				Walk(go, g => { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); scene.Remove(g); });
			}
			else if (obj is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; }
		}

		// Copies an object with its children and components. Fields of the copied components that
		// point into the copied hierarchy point at the copies.
		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = Copy(original, null, map);
			root.name = original.name + "(Clone)";
			foreach (Component c in map.Values.OfType<Component>())
				for (Type t = c.GetType(); t != typeof(Component) && !(c is Transform); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object value = f.GetValue(c);
						if (value is Object o && map.TryGetValue(o, out Object copy)) f.SetValue(c, copy);
						else if (value is Object[] array)
						{
							Object[] copies = (Object[])array.Clone();
							for (int i = 0; i < copies.Length; i++)
								if (copies[i] != null && map.TryGetValue(copies[i], out copy)) copies[i] = copy;
							f.SetValue(c, copies);
						}
					}
			return root;
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name) { tag = source.tag, active = source.activeSelf };
			go.transform.parent = parent;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
				if (!(c is Transform))
				{
					Component copy = (Component)c.Copy();
					copy.gameObject = go;
					if (copy is Behaviour b) b.awoken = b.started = false;
					go.components.Add(copy);
					map[c] = copy;
				}
			foreach (Transform child in source.transform.children) Copy(child.gameObject, go.transform, map);
			return go;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public enum TouchPhase { Began, Moved, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	// Set by the host: the button and touches for one frame, the pointer until it moves.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool touchSupported, mouseDown, mouseUp;
		public static List<Touch> touches = new List<Touch>();

		/// <summary>
		/// Only the left button (0) is reported; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public static class GUI
	{
		public static Color color = new Color(1, 1, 1, 1);
		// The labels drawn in the last frame, for the host to read.
		public static List<(Rect rect, string text, Color color)> labels = new List<(Rect, string, Color)>();

		/// <summary>
		/// The label is recorded with the current GUI.color for the host instead of drawn, and the
		/// style is ignored.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { labels.Add((position, text, color)); }
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed, whereas Unity reports the real screen or window.
		/// </summary>
		public static int width = 1920, height = 1200;
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		// Loads at the end of the frame.
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount = 1;
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return Engine.resources.GetValueOrDefault(path) as T; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}
}
