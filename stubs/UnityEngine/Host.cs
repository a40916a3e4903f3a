// Part of the plain stand-in for the Unity engine (not Unity's code): the player loop that a Unity player runs
// (scripts' messages, coroutines, destruction, scene loads), the engine's statics, and Host, the part that the host program drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// In this stub it grows by the seconds passed to each Host.Frame call, unlike Unity, where
		/// it follows the wall clock.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }

	public static class Screen
	{
		/// <summary>
		/// Width and height come only from Host.SetScreen, which Host.Reset sets to 1280 by 720,
		/// unlike Unity, which reports the real display.
		/// </summary>
		public static int width { get; internal set; }
		public static int height { get; internal set; }
		/// <summary>
		/// The stub only stores the value, while Unity applies it to the device's screen dimming.
		/// </summary>
		public static int sleepTimeout { get; set; }
	}

	public static class Input
	{
		internal static bool mouseUp;
		/// <summary>
		/// The position changes only in the Frame that takes a pending Host.Tap and otherwise keeps
		/// its last value, unlike Unity, which follows the real pointer every frame.
		/// </summary>
		public static Vector3 mousePosition { get; internal set; }
		/// <summary>
		/// True only for button 0 and only during the one frame after Host.Tap, unlike Unity, which
		/// reports every mouse button from real input.
		/// </summary>
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
	}

	public static class Debug
	{
		public static void Log(object message) { Application.Emit(message, LogType.Log, ""); }
		public static void LogError(object message) { Application.Emit(message, LogType.Error, ""); }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		static LogCallback callback;

		public static void RegisterLogCallback(LogCallback handler) { callback = handler; }

		internal static void Emit(object message, LogType type, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			if (type == LogType.Error || type == LogType.Exception) Host.errors.Add(text);
			if (callback != null) callback(text, stackTrace, type);
		}

		public static void Quit() { Host.quitRequested = true; }
		/// <summary>
		/// The stub only logs the URL, while Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Opening URL: " + url); }
		public static void LoadLevel(string name) { Host.RequestLoad(name, null); }
		/// <summary>
		/// The scene is built in one step at the end of the current Frame, and isDone turns true
		/// then, while Unity loads in the background and can take several frames.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			Host.RequestLoad(name, op);
			return op;
		}
	}

	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			// Only assets given to Host.RegisterResource under this exact path are found, unlike
			// Unity, which loads from the project's Resources folders. An asset of the wrong type
			// gives null in both.
			Object found;
			Host.resources.TryGetValue(path, out found);
			return found != null && systemTypeInstance.IsInstanceOfType(found) ? found : null;
		}
	}

	public class YieldInstruction { }
	public class WaitForEndOfFrame : YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class AsyncOperation : YieldInstruction { public bool isDone { get; internal set; } }
	public class Coroutine : YieldInstruction { internal bool done; }

	public static class Host
	{
		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator it;
			public Coroutine handle = new Coroutine();
			public object wait;
			public float wakeTime;
			public int frame, phase;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static List<string> errors = new List<string>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		static List<Object> destroyQueue = new List<Object>();
		static List<Routine> routines = new List<Routine>();
		static List<string> guiPresses = new List<string>();
		static List<GameObject> built;
		static string pendingLevel;
		static AsyncOperation pendingOp;
		static bool tapPending;
		static Vector3 tapPosition;
		static float fixedTime;
		static int frameCount, phase;
		static Dictionary<FieldInfo, object> staticSnapshot;

		/// <summary>Set by Application.Quit; the host program stops when it sees it.</summary>
		public static bool quitRequested { get; internal set; }
		/// <summary>The scene loaded last.</summary>
		public static string loadedLevelName { get; private set; }
		/// <summary>The errors and exceptions logged since the last Reset.</summary>
		public static IList<string> Errors { get { return errors; } }

		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }
		public static void RegisterResource(string name, Object asset) { resources[name] = asset; }
		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
		/// <summary>The mouse button goes up at this screen point during the next frame.</summary>
		public static void Tap(float x, float y) { tapPosition = new Vector3(x, y, 0); tapPending = true; }
		/// <summary>The GUI button with this label is pressed during the next frame.</summary>
		public static void PressGUI(string label) { guiPresses.Add(label); }

		internal static bool TakeGUIPress(string label) { return guiPresses.Remove(label); }

		/// <summary>Forgets every object, scene, resource, saved setting in memory and timer; the static fields of the
		/// given script assemblies go back to their first values, as a fresh start of the player gives them.</summary>
		public static void Reset(params Assembly[] scriptAssemblies)
		{
			RestoreStatics(scriptAssemblies);
			foreach (GameObject g in objects.ToArray()) MarkDestroyed(g);
			objects.Clear();
			resources.Clear();
			scenes.Clear();
			destroyQueue.Clear();
			routines.Clear();
			guiPresses.Clear();
			errors.Clear();
			built = null;
			pendingLevel = null;
			pendingOp = null;
			loadedLevelName = null;
			tapPending = false;
			Input.mouseUp = false;
			quitRequested = false;
			Time.time = 0;
			Time.deltaTime = 0;
			Time.realtimeSinceStartup = 0;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			fixedTime = 0;
			frameCount = 0;
			SetScreen(1280, 720);
			Application.RegisterLogCallback(null);
			PlayerPrefs.DeleteAll();
			LayerMask.Reset();
			Random.InitState(0);
		}

		static void RestoreStatics(Assembly[] assemblies)
		{
			bool first = staticSnapshot == null;
			if (first) staticSnapshot = new Dictionary<FieldInfo, object>();
			foreach (Assembly a in assemblies)
				foreach (Type t in a.GetTypes())
				{
					if (t.ContainsGenericParameters) continue;
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsLiteral || f.IsInitOnly) continue;
						object saved;
						if (!staticSnapshot.TryGetValue(f, out saved))
						{
							if (!first) continue;
							staticSnapshot[f] = saved = CopyCollection(f.GetValue(null));
						}
						f.SetValue(null, CopyCollection(saved));
					}
				}
		}

		static object CopyCollection(object v)
		{
			if (v is Array) return ((Array)v).Clone();
			if (v is IList && v.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) copy.Add(e);
				return copy;
			}
			return v;
		}

		/// <summary>One frame of the player loop: Start, FixedUpdate (per 0.02 s of scaled time), Update,
		/// coroutines, OnGUI, end-of-frame coroutines, destruction, then a scene load that was asked for.</summary>
		public static void Frame(float seconds = 1f / 60f)
		{
			frameCount++;
			Time.realtimeSinceStartup += seconds;
			float delta = seconds * Time.timeScale;
			Time.time += delta;
			Input.mouseUp = tapPending;
			Input.mousePosition = tapPending ? tapPosition : Input.mousePosition;
			tapPending = false;
			RunStarts();
			fixedTime += delta;
			while (fixedTime >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate", null, false);
				RunStarts();
			}
			Time.deltaTime = delta;
			Broadcast("Update", null, false);
			ResumeRoutines(false);
			Broadcast("OnGUI", null, false);
			guiPresses.Clear();
			ResumeRoutines(true);
			for (int i = 0; i < 4 && destroyQueue.Count > 0; i++)
			{
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}
			LoadPending();
			Input.mouseUp = false;
		}

		/// <summary>Frames of the given length for the given seconds, or until the game quits.</summary>
		public static void Run(float seconds, float frame = 1f / 60f)
		{
			for (float t = 0; t < seconds - 1e-4f && !quitRequested; t += frame) Frame(frame);
		}

		internal static void Register(GameObject g)
		{
			objects.Add(g);
			if (built != null) built.Add(g);
		}

		internal static void RequestLoad(string name, AsyncOperation op)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				if (op != null) op.isDone = true;
				return;
			}
			pendingLevel = name;
			pendingOp = op;
		}

		static void LoadPending()
		{
			if (pendingLevel == null) return;
			string name = pendingLevel;
			AsyncOperation op = pendingOp;
			pendingLevel = null;
			pendingOp = null;
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && (object)g.transform._parent == null && !g.persistent) DestroyNow(g);
			loadedLevelName = name;
			built = new List<GameObject>();
			try { scenes[name](); }
			finally
			{
				List<GameObject> made = built;
				built = null;
				foreach (GameObject g in made)
					if (!g.destroyed && (object)g.transform._parent == null && g.activeInHierarchy) Wake(g);
			}
			Broadcast("OnLevelWasLoaded", 0, true);
			if (op != null) op.isDone = true;
		}

		// --- scripts' messages ---

		static MethodInfo FindMethod(Type type, string name, object arg, bool hasArg)
		{
			string key = type.FullName + "|" + name + "|" + (hasArg ? (arg == null ? "null" : arg.GetType().FullName) : "");
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			MethodInfo none = null;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 && none == null) none = m;
					if (ps.Length == 1 && hasArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
					{
						found = m;
						break;
					}
				}
			found = found ?? none;
			methodCache[key] = found;
			return found;
		}

		static void Call(Component target, MethodInfo m, object arg)
		{
			try { m.Invoke(target, m.GetParameters().Length == 1 ? new object[] { arg } : null); }
			catch (TargetInvocationException e) { LogException(e.InnerException); }
		}

		static void LogException(Exception e)
		{
			Application.Emit(e.GetType().Name + ": " + e.Message, LogType.Exception, e.StackTrace);
			Console.WriteLine(e.StackTrace);
		}

		static bool Message(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, arg, hasArg);
			if (m == null) return false;
			Call(mb, m, arg);
			return true;
		}

		internal static void Send(GameObject g, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			if (!g.activeInHierarchy) return;
			bool received = false;
			foreach (Component c in g.components.ToArray())
				if (!c.destroyed && c is MonoBehaviour && Message((MonoBehaviour)c, name, arg, hasArg)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static void Broadcast(string name, object arg, bool hasArg)
		{
			foreach (GameObject g in objects.ToArray())
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || mb.destroyed || !mb._enabled || !mb.awoken || g.destroyed || !g.activeInHierarchy) continue;
					if (!mb.started && name != "OnLevelWasLoaded") continue;
					Message(mb, name, arg, hasArg);
				}
			}
		}

		static void RunStarts()
		{
			for (bool again = true; again; )
			{
				again = false;
				foreach (GameObject g in objects.ToArray())
					foreach (Component c in g.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if ((object)mb == null || mb.started || !mb.awoken || mb.destroyed || !mb._enabled || g.destroyed || !g.activeInHierarchy) continue;
						mb.started = true;
						again = true;
						Message(mb, "Start");
					}
			}
		}

		static void Hierarchy(GameObject g, List<GameObject> into)
		{
			into.Add(g);
			foreach (Transform child in g.transform.children)
				if (child.gameObject._active) Hierarchy(child.gameObject, into);
		}

		static void Wake(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			Hierarchy(root, all);
			foreach (GameObject g in all)
				foreach (Component c in g.components.ToArray())
				{
					if (g.destroyed || !g.activeInHierarchy) break;
					if (c.destroyed || !(c is MonoBehaviour)) continue;
					WakeOne((MonoBehaviour)c);
				}
		}

		static void WakeOne(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Message(mb, "Awake");
			}
			if (!mb.destroyed && !mb.go.destroyed && mb._enabled) Message(mb, "OnEnable");
		}

		static void Sleep(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			Hierarchy(root, all);
			foreach (GameObject g in all)
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.destroyed && mb.awoken && mb._enabled) Message(mb, "OnDisable");
				}
		}

		internal static void ActiveChanged(GameObject g, bool wasActive)
		{
			bool now = g.activeInHierarchy;
			if (built != null || now == wasActive) return;
			if (now) Wake(g);
			else Sleep(g);
		}

		internal static void ComponentAdded(Component c)
		{
			if (built == null && c is MonoBehaviour && c.go.activeInHierarchy) WakeOne((MonoBehaviour)c);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if ((object)mb == null || !mb.awoken || mb.destroyed || !mb.go.activeInHierarchy) return;
			Message(mb, mb._enabled ? "OnEnable" : "OnDisable");
		}

		// --- coroutines ---

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator it)
		{
			Routine r = new Routine { owner = owner, it = it };
			Step(r);
			if (!r.handle.done) routines.Add(r);
			return r.handle;
		}

		static void Step(Routine r)
		{
			bool more;
			try { more = r.it.MoveNext(); }
			catch (Exception e) { LogException(e); more = false; }
			r.frame = frameCount;
			r.phase = phase;
			if (!more)
			{
				r.handle.done = true;
				return;
			}
			r.wait = r.it.Current;
			if (r.wait is WaitForSeconds) r.wakeTime = Time.time + ((WaitForSeconds)r.wait).seconds;
		}

		static void ResumeRoutines(bool endOfFrame)
		{
			phase++;
			foreach (Routine r in routines.ToArray())
			{
				if (r.handle.done) continue;
				if (r.owner.destroyed || r.owner.go.destroyed)
				{
					r.handle.done = true;
					continue;
				}
				bool ready;
				if (r.wait is WaitForEndOfFrame) ready = endOfFrame && r.phase < phase;
				else if (endOfFrame || r.frame >= frameCount) ready = false;
				else if (r.wait is WaitForSeconds) ready = Time.time >= r.wakeTime;
				else if (r.wait is AsyncOperation) ready = ((AsyncOperation)r.wait).isDone;
				else ready = true;
				if (ready) Step(r);
			}
			routines.RemoveAll(r => r.handle.done);
		}

		// --- objects ---

		internal static GameObject Find(string name)
		{
			// Matches the whole name only, unlike Unity's GameObject.Find, which also accepts a
			// path with slashes through the hierarchy.
			foreach (GameObject g in objects)
				if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
			return null;
		}

		internal static Array FindAll(Type type)
		{
			List<object> found = new List<object>();
			foreach (GameObject g in objects)
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) found.Add(g);
				foreach (Component c in g.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return result;
		}

		internal static void QueueDestroy(Object o)
		{
			if (!destroyQueue.Contains(o)) destroyQueue.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is Transform) o = ((Transform)o).gameObject;
			if (o is GameObject) DestroyGameObject((GameObject)o);
			else if (o is Component) DestroyComponent((Component)o);
			else o.destroyed = true;
		}

		static void DestroyGameObject(GameObject g)
		{
			if (g.destroyed) return;
			foreach (Transform child in g.transform.children.ToArray()) DestroyGameObject(child.gameObject);
			foreach (Component c in g.components.ToArray())
				if (!(c is Transform)) DestroyComponent(c);
			if ((object)g.transform._parent != null) g.transform._parent.children.Remove(g.transform);
			g.transform._parent = null;
			MarkDestroyed(g);
			objects.Remove(g);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && mb.awoken && mb._enabled && c.go.activeInHierarchy) Message(mb, "OnDisable");
			c.destroyed = true;
			c.go.components.Remove(c);
		}

		static void MarkDestroyed(GameObject g)
		{
			g.destroyed = true;
			foreach (Component c in g.components) c.destroyed = true;
		}

		/// <summary>Instantiate: the hierarchy and its components copied as Unity's serialization copies them.</summary>
		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(original, null, map);
			copy.name = original.name + "(Clone)";
			copy.transform._localPosition = original.transform.position;
			copy.transform._localRotation = original.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			if (built == null && copy.activeInHierarchy) Wake(copy);
			return copy;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(source.name);
			g.tag = source.tag;
			g.layer = source.layer;
			g.hideFlags = source.hideFlags;
			g._active = source._active;
			map[source] = g;
			map[source.transform] = g.transform;
			if ((object)parent != null)
			{
				g.transform._parent = parent;
				parent.children.Add(g.transform);
			}
			g.transform._localPosition = source.transform._localPosition;
			g.transform._localRotation = source.transform._localRotation;
			g.transform._localScale = source.transform._localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.go = g;
				g.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, g.transform, map);
			return g;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			// Copies public instance fields only. Unity's Instantiate also copies private fields
			// marked SerializeField, which in a clone made here keep the values the constructor
			// gave them.
			for (Type t = source.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly) f.SetValue(target, CopyValue(f.GetValue(source), map));
			if (source is Behaviour) ((Behaviour)target)._enabled = ((Behaviour)source)._enabled;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object)
			{
				Object mapped;
				return map.TryGetValue((Object)v, out mapped) ? mapped : v;
			}
			if (v is Array)
			{
				Array a = (Array)v;
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList && v.GetType().IsGenericType)
			{
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) n.Add(CopyValue(e, map));
				return n;
			}
			if (v.GetType().IsSerializable && !(v is Delegate))
			{
				object n = Activator.CreateInstance(v.GetType());
				CopyFields(v, n, map);
				return n;
			}
			return v;
		}
	}
}
