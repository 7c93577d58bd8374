// Stand-in for the Unity player loop and the phone: the host's side, which Unity has no public API for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static int phase, frameCount;
		internal static string pendingScene;

		/// <summary>The build's scenes in build order: name and the builder of its objects.</summary>
		public static OrderedDictionary<string, Action> scenes = new OrderedDictionary<string, Action>();
		/// <summary>URLs the app asked the phone to open.</summary>
		public static List<string> openedUrls = new List<string>();
		public static bool quitRequested;
		/// <summary>Exceptions that scripts threw (Unity logs them and goes on).</summary>
		public static List<Exception> errors = new List<Exception>();

		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		public static Vector3 acceleration;
		public static float compassHeading;
		public static bool supportsGyroscope = true;

		public static void Reset(string dataPath)
		{
			DestroyAll();
			scenes = new OrderedDictionary<string, Action>();
			openedUrls.Clear();
			errors.Clear();
			quitRequested = false;
			held.Clear(); down.Clear(); up.Clear();
			mousePosition = acceleration = Vector3.zero;
			compassHeading = 0;
			supportsGyroscope = true;
			Time.time = 0;
			Application.persistentDataPath = dataPath;
			Application.loadedLevelName = "";
			PlayerPrefs.values = null;
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			pendingScene = null;
			Directory.CreateDirectory(dataPath);
			Directory.SetCurrentDirectory("/");
		}

		/// <summary>Destroys every object and builds the named scene at once.</summary>
		public static void Load(string name)
		{
			// Every object goes, roots and children alike, with no exception. Unity keeps objects
			// marked with DontDestroyOnLoad across a scene load, so such objects vanish here but
			// would survive in Unity.
			DestroyAll();
			Application.loadedLevelName = name;
			if (scenes.TryGetValue(name, out Action build)) build();
		}

		public static void Frame(int n = 1)
		{
			for (int i = 0; i < n; i++) OneFrame();
		}

		static void OneFrame()
		{
			Time.time += Time.deltaTime;
			frameCount++;
			phase++;
			List<Behaviour> pending;
			while ((pending = Live().Where(b => !b.started).ToList()).Count > 0)
				foreach (Behaviour b in pending)
					if (!b.started && b.alive && b.live) { b.started = true; Send(b, "Start"); }
			foreach (Behaviour b in Live().ToList()) if (b.started && b.live && b.alive) Send(b, "Update");
			RunCoroutines(false);
			foreach (Behaviour b in Live().ToList()) if (b.started && b.live && b.alive) Send(b, "LateUpdate");
			RunCoroutines(true);
			down.Clear(); up.Clear();
			foreach (Object o in destroyQueue.ToList()) Remove(o);
			destroyQueue.Clear();
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				Load(name);
			}
		}

		static IEnumerable<Behaviour> Live() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>()).Where(b => b.live);

		static void RunCoroutines(bool endOfFrame)
		{
			phase++;
			foreach (Coroutine c in coroutines.ToList())
				if (!c.done && c.owner.alive && c.owner.gameObject.activeInHierarchy && c.Ready(endOfFrame)) c.Step();
		}

		static void DestroyAll()
		{
			foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList()) Remove(go);
			objects.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
		}

		static void Remove(Object o)
		{
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			if (go == null)
			{
				var c = (Component)o;
				if (c is Behaviour b) b.Sleep();
				Send(c, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			List<GameObject> tree = go.Tree().ToList();
			go.Deactivate();
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.components.ToList()) { if (c.awake) Send(c, "OnDestroy"); c.destroyed = true; }
				g.destroyed = true;
				objects.Remove(g);
			}
			go.transform.parentField?.children.Remove(go.transform);
		}

		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Calls a script message by name, public or private, as Unity does.</summary>
		internal static void Send(Component c, string message, params object[] args)
		{
			Type type = c.GetType();
			if (!messages.TryGetValue((type, message), out MethodInfo m))
			{
				for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
					m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args.Select(a => a.GetType()).ToArray(), null);
				messages[(type, message)] = m;
			}
			if (m == null) return;
			try { m.Invoke(c, args); }
			catch (TargetInvocationException e) { Fail(e.InnerException); }
		}

		internal static void Fail(Exception e)
		{
			errors.Add(e);
			Console.WriteLine(e);
		}

		public static void Press(KeyCode key) { held.Add(key); down.Add(key); }
		public static void Release(KeyCode key) { held.Remove(key); up.Add(key); }

		/// <summary>A tap on the screen: press, a frame, release, a frame.</summary>
		public static void Tap(Vector3 position)
		{
			mousePosition = position;
			Press(KeyCode.Mouse0);
			Frame();
			Release(KeyCode.Mouse0);
			Frame();
		}

		/// <summary>The app loses or regains focus.</summary>
		public static void Focus(bool focus)
		{
			foreach (Behaviour b in Live().ToList()) Send(b, "OnApplicationFocus", focus);
		}
	}
}
