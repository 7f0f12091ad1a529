// Stand-in for Unity's player loop and scene loader (stand-in only; Unity has no such class): the host and tests register scenes, load them and run frames on a simulated clock of a fixed step a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	internal enum Phase { None, Posted, Fixed, Update, Late, EndOfFrame, Loading }

	public static class Engine
	{
		public const float FrameStep = 1f / 30f;
		static readonly Dictionary<string, Type[]> scenes = new Dictionary<string, Type[]>();
		internal static readonly List<string> sceneOrder = new List<string>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, double>> toDestroy = new List<KeyValuePair<Object, double>>();
		static readonly List<(string name, bool additive, AsyncOperation operation)> loads = new List<(string, bool, AsyncOperation)>();
		static readonly Queue<Action> posted = new Queue<Action>();
		static readonly List<Func<bool>> busyChecks = new List<Func<bool>>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<Type, Type[]> required = new Dictionary<Type, Type[]>();
		static readonly Dictionary<Type, int> scriptOrder = new Dictionary<Type, int>();
		internal static Phase phase;
		internal static volatile int generation;
		static bool loadedInFrame;

		// The loaded (non-additive) scene's name.
		public static string CurrentScene { get; private set; }

		// The loaded scenes' root objects, those kept by DontDestroyOnLoad included.
		public static IEnumerable<GameObject> RootObjects => objects.Where(g => !g.destroyed && !g.asset && g.tr.parentTr is null).ToArray();

		// Every object in the loaded scenes, each root followed by its children, depth first.
		public static IEnumerable<GameObject> AllObjects => RootObjects.SelectMany(g => g.Subtree(true)).ToArray();

		// The routines of the running coroutines, nested ones included.
		public static IEnumerable<IEnumerator> RunningCoroutines => Coroutines.running.Where(c => !c.done).SelectMany(c => c.stack).ToArray();

		public static void RegisterScene(string name, params Type[] rootComponents)
		{
			if (!scenes.ContainsKey(name)) {
				sceneOrder.Add(name);
			}
			scenes[name] = rootComponents;
		}

		// The project's script execution order (a Unity project setting): a behaviour of a type set lower starts before
		// those of higher ones waiting with it; a type not set is 0.
		public static void SetScriptOrder(Type type, int order)
		{
			scriptOrder[type] = order;
		}

		static int ScriptOrder(MonoBehaviour b) => scriptOrder.TryGetValue(b.GetType(), out var order) ? order : 0;

		public static bool IsRegistered(string name)
		{
			return scenes.ContainsKey(name);
		}

		// Loads at once when called between frames, else when the frame ends (as Application.LoadLevel).
		public static void LoadScene(string name)
		{
			RequestLoad(name, false, null);
		}

		public static void AddBusyCheck(Func<bool> isBusy)
		{
			lock (busyChecks) {
				busyChecks.Add(isBusy);
			}
		}

		// Thread-safe: the action runs on the loop at the start of the next frame.
		public static void Post(Action action)
		{
			lock (posted) {
				posted.Enqueue(action);
				Monitor.PulseAll(posted);
			}
		}

		public static void Frame()
		{
			if (Busy()) {
				lock (posted) {
					if (posted.Count == 0) {
						Monitor.Wait(posted, TimeSpan.FromSeconds(FrameStep));
					}
				}
			}
			Time.Step();
			loadedInFrame = false;
			phase = Phase.Posted;
			RunPosted();
			phase = Phase.Fixed;
			RunStarts();
			Coroutines.Tick(Phase.Fixed);
			phase = Phase.Update;
			SendAll("Update", true);
			Coroutines.Tick(Phase.Update);
			phase = Phase.Late;
			SendAll("LateUpdate", true);
			RunDestroys();
			phase = Phase.EndOfFrame;
			Coroutines.Tick(Phase.EndOfFrame);
			RunDestroys();
			phase = Phase.Loading;
			RunLoads();
			phase = Phase.None;
			behaviours.RemoveAll(b => b.destroyed);
			objects.RemoveAll(g => g.destroyed);
		}

		public static void Run(float seconds)
		{
			int end = Time.frames + (int)Math.Ceiling(seconds / FrameStep - 1e-4);
			while (Time.frames < end) {
				Frame();
			}
		}

		public static bool RunUntil(Func<bool> done, float maxSeconds = 30f)
		{
			int end = Time.frames + (int)Math.Ceiling(maxSeconds / FrameStep - 1e-4);
			while (!done()) {
				if (Time.frames >= end) {
					return false;
				}
				Frame();
			}
			return true;
		}

		// Runs frames until no scene load is pending, nothing is posted and every busy check says idle, and that has held
		// for quietSeconds (simulated); at most maxSeconds. Returns whether it settled.
		public static bool Settle(float maxSeconds = 30f, float quietSeconds = 0f)
		{
			double start = Time.real, quietSince = start;
			while (Time.real - start < maxSeconds - 1e-6) {
				Frame();
				bool idle;
				lock (posted) {
					idle = !loadedInFrame && loads.Count == 0 && posted.Count == 0;
				}
				if (!idle || Busy()) {
					quietSince = Time.real;
				} else if (Time.real - quietSince >= quietSeconds - 1e-6) {
					return true;
				}
			}
			return false;
		}

		// For tests: destroys every object and forgets the clock, pending loads and posted work; keeps the scene
		// registrations and busy checks.
		public static void Reset()
		{
			foreach (var go in objects.Where(g => g.tr.parentTr is null).ToArray()) {
				DestroyNow(go);
			}
			generation++;
			objects.Clear();
			behaviours.Clear();
			toStart.Clear();
			toDestroy.Clear();
			loads.Clear();
			Coroutines.running.Clear();
			lock (posted) {
				posted.Clear();
			}
			CurrentScene = null;
			phase = Phase.None;
			Time.Reset();
			Input.Reset();
			Resources.Clear();
			Application.Reset();
		}

		static bool Busy()
		{
			Func<bool>[] checks;
			lock (busyChecks) {
				checks = busyChecks.ToArray();
			}
			return checks.Any(c => c());
		}

		static void RunPosted()
		{
			int count;
			lock (posted) {
				count = posted.Count;
			}
			for (; count > 0; count--) {
				Action action;
				lock (posted) {
					action = posted.Dequeue();
				}
				try {
					action();
				} catch (Exception e) {
					Debug.LogException(e);
				}
			}
		}

		static void RunStarts()
		{
			for (int i = 0; i < toStart.Count; i++) {
				var b = toStart[i];
				if (b.destroyed || b.isActiveAndEnabled) {
					toStart.RemoveAt(i--);
					b.started = !b.destroyed;
					if (b.started && Send(b, "Start") is IEnumerator routine) {
						b.StartCoroutine(routine);
					}
				}
			}
		}

		internal static void SendAll(string message, bool startedOnly)
		{
			foreach (var b in behaviours.ToArray()) {
				if (!b.destroyed && (b.started || !startedOnly) && b.isActiveAndEnabled) {
					Send(b, message);
				}
			}
		}

		// Calls a message method (any visibility, declared by the class or a base) and logs what it throws, as Unity does.
		internal static object Send(MonoBehaviour b, string message)
		{
			var key = (b.GetType(), message);
			if (!messages.TryGetValue(key, out var method)) {
				for (var t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				}
				messages[key] = method;
			}
			try {
				return method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
			} catch (Exception e) {
				Debug.LogException(e, b);
				return null;
			}
		}

		internal static void RequestLoad(string name, bool additive, AsyncOperation operation)
		{
			loads.Add((name, additive, operation));
			if (phase == Phase.None && operation == null) {
				phase = Phase.Loading;
				RunLoads();
				phase = Phase.None;
			}
		}

		// Loads requested while these run wait for the next frame's end; an async load waits while its activation is held.
		static void RunLoads()
		{
			foreach (var load in loads.ToArray()) {
				if (load.operation != null && !load.operation.allowSceneActivation) {
					load.operation.progress = 0.9f;
					continue;
				}
				loads.Remove(load);
				Load(load.name, load.additive);
				loadedInFrame = true;
				if (load.operation != null) {
					load.operation.progress = 1f;
					load.operation.isDone = true;
				}
			}
		}

		// Destroys the roots not kept (unless additive), then builds the scene: a root object for each registered type,
		// its placeholders filled before its Awake and OnEnable run.
		static void Load(string name, bool additive)
		{
			if (name == null || !scenes.TryGetValue(name, out var types)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
				return;
			}
			if (!additive) {
				foreach (var root in RootObjects.Where(g => !g.kept)) {
					DestroyNow(root);
				}
				CurrentScene = name;
			}
			foreach (var t in types) {
				if (!Resources.BuildSceneRoot(name, t)) {
					AddComponent(new GameObject(t.Name), t, new HashSet<Type> { t });
				}
			}
		}

		internal static Component AddComponent(GameObject go, Type type, HashSet<Type> fillPath)
		{
			if (type == typeof(RectTransform) || NeedsRect(type)) {
				MakeRect(go);
			}
			if (typeof(Transform).IsAssignableFrom(type)) {
				return go.tr;
			}
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) {
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			foreach (var r in Required(type)) {
				if (!r.IsAbstract && !go.components.Any(r.IsInstanceOfType)) {
					AddComponent(go, r, fillPath);
				}
			}
			var c = Attach(go, type);
			if (fillPath != null) {
				Placeholders.Fill(c, go, fillPath);
			}
			if (c is Behaviour b && go.activeInHierarchy) {
				Awaken(b);
			}
			return c;
		}

		internal static Component Attach(GameObject go, Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.components.Add(c);
			if (c is MonoBehaviour mb) {
				behaviours.Add(mb);
			}
			return c;
		}

		static Type[] Required(Type type)
		{
			if (!required.TryGetValue(type, out var types)) {
				var list = new List<Type>();
				for (var t = type; t != null; t = t.BaseType) {
					list.AddRange(t.GetCustomAttributesData().Where(a => a.AttributeType == typeof(RequireComponent))
						.SelectMany(a => a.ConstructorArguments).Select(a => a.Value).OfType<Type>());
				}
				required[type] = types = list.ToArray();
			}
			return types;
		}

		// UI components live on objects with a RectTransform.
		static bool NeedsRect(Type type)
		{
			for (var t = type; t != null; t = t.BaseType) {
				if (t.Namespace == "UnityEngine.UI") {
					return true;
				}
			}
			return Required(type).Contains(typeof(RectTransform));
		}

		static void MakeRect(GameObject go)
		{
			if (go.tr is RectTransform) {
				return;
			}
			var old = go.tr;
			var rect = new RectTransform { go = go, parentTr = old.parentTr, children = old.children };
			rect.CopyPose(old);
			foreach (var child in rect.children) {
				child.parentTr = rect;
			}
			if (old.parentTr is not null) {
				old.parentTr.children[old.parentTr.children.IndexOf(old)] = rect;
			}
			go.components[0] = go.tr = rect;
			old.destroyed = true;
		}

		static void Awaken(Behaviour b)
		{
			if (b is MonoBehaviour mb && !mb.awoken) {
				mb.awoken = true;
				toStart.Insert(toStart.FindLastIndex(s => ScriptOrder(s) <= ScriptOrder(mb)) + 1, mb);
				Send(mb, "Awake");
			}
			if (b.enabledField && !b.enabledCalled && !b.destroyed && b.go.activeInHierarchy) {
				b.enabledCalled = true;
				if (b is MonoBehaviour m) {
					Send(m, "OnEnable");
				}
			}
		}

		static void Disable(Behaviour b)
		{
			if (b.enabledCalled) {
				b.enabledCalled = false;
				if (b is MonoBehaviour m) {
					Send(m, "OnDisable");
				}
			}
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.self == value) {
				return;
			}
			bool was = go.activeInHierarchy;
			go.self = value;
			if (was != go.activeInHierarchy) {
				if (was) {
					Deactivated(go);
				} else {
					Activated(go);
				}
			}
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.enabledField == value) {
				return;
			}
			b.enabledField = value;
			if (b.go is null || b.destroyed || !b.go.activeInHierarchy) {
				return;
			}
			if (value) {
				Awaken(b);
			} else {
				Disable(b);
			}
		}

		// go has just become active in the hierarchy: Awake (first time) and OnEnable down the tree.
		internal static void Activated(GameObject go)
		{
			foreach (var c in go.components.ToArray()) {
				if (c is Behaviour b && !b.destroyed && go.activeInHierarchy) {
					Awaken(b);
				}
			}
			foreach (var child in go.tr.children.ToArray()) {
				if (child.go.activeInHierarchy) {
					Activated(child.go);
				}
			}
		}

		// go has just become inactive in the hierarchy: OnDisable down the tree; its coroutines stop.
		internal static void Deactivated(GameObject go)
		{
			foreach (var c in go.components.ToArray()) {
				if (c is MonoBehaviour mb) {
					Coroutines.StopAll(mb);
				}
				if (c is Behaviour b) {
					Disable(b);
				}
			}
			foreach (var child in go.tr.children.ToArray()) {
				if (child.go.self) {
					Deactivated(child.go);
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			toDestroy.Add(new KeyValuePair<Object, double>(obj, Time.now + delay));
		}

		static void RunDestroys()
		{
			var due = toDestroy.Where(p => p.Value <= Time.now).ToArray();
			toDestroy.RemoveAll(p => p.Value <= Time.now);
			foreach (var p in due) {
				DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.destroyed) {
				return;
			}
			if (obj is GameObject go) {
				if (go.activeInHierarchy) {
					Deactivated(go);
				}
				var tree = go.Subtree(true).ToArray();
				foreach (var c in tree.SelectMany(g => g.components).ToArray()) {
					if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) {
						Send(mb, "OnDestroy");
					}
				}
				go.tr.parentTr?.children.Remove(go.tr);
				foreach (var g in tree) {
					g.destroyed = true;
					foreach (var c in g.components) {
						c.destroyed = true;
						if (c is MonoBehaviour mb) {
							Coroutines.StopAll(mb);
						}
					}
				}
			} else if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (obj is Component c) {
				if (c is Behaviour b) {
					Disable(b);
				}
				if (c is MonoBehaviour mb) {
					Coroutines.StopAll(mb);
					if (mb.awoken) {
						Send(mb, "OnDestroy");
					}
				}
				c.go.components.Remove(c);
				c.destroyed = true;
			} else {
				obj.destroyed = true;
			}
		}
	}
}
