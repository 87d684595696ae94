// Stands in for the Unity player loop. The start (example/) uses it as Unity's host would: it sets the
// project settings, registers a builder for each scene, loads the first one and steps frames of 1/60 s.
// A frame: key and button edges, fixed steps of 0.02 s (FixedUpdate, physics, WaitForFixedUpdate),
// pending Starts, Update, coroutines, LateUpdate, then a level load asked for during the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>Script execution order, as Unity's project settings hold it (lower first, default 0).</summary>
		public static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();
		/// <summary>Builders of the scenes by build index.</summary>
		public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		/// <summary>While true, new GameObjects are prefabs or assets: outside every scene.</summary>
		public static bool makingAssets;
		public static bool quitRequested;
		/// <summary>Exceptions thrown by scripts, which Unity logs and goes past.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		internal static int holdAwake;
		internal static int frame, fixedStep;
		internal static int? pendingLevel;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static MonoBehaviour[] sorted;
		static int serial;
		static float fixedOwed, fixedTime, frameTime;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Clears every object, coroutine and static state of the stand-in, for a new run.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) go.destroyed = true;
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); sorted = null;
			exceptions.Clear(); scenes.Clear(); executionOrder.Clear();
			makingAssets = quitRequested = false;
			holdAwake = frame = fixedStep = 0; fixedOwed = fixedTime = frameTime = 0; pendingLevel = null;
			Time.Reset(); Input.Reset(); Physics.Reset(); LayerMask.Reset(); PlayerPrefs.Reset();
			Application.loadedLevel = 0; AudioListener.pause = false; AudioListener.volume = 1;
			EventSystems.EventSystem.current = null; EventSystems.EventSystem.pointer.Clear();
		}

		public static void LoadFirstScene() { LoadScene(0, false); }

		/// <summary>Runs one frame of 1/60 s.</summary>
		public static void Step()
		{
			frame++;
			Time.unscaledDeltaTime = 1f / 60;
			Time.unscaledTime += Time.unscaledDeltaTime;
			fixedOwed += Time.unscaledDeltaTime * Time.timeScale;
			while (fixedOwed >= Time.fixedDeltaTime - 1e-6f && Time.timeScale > 0)
			{
				fixedOwed -= Time.fixedDeltaTime;
				fixedStep++;
				Time.deltaTime = Time.fixedDeltaTime;
				Time.time = fixedTime += Time.fixedDeltaTime;
				RunStarts();
				Send("FixedUpdate");
				Physics.Step();
				ResumeCoroutines(c => c.waiting is WaitForFixedUpdate && c.fixedStep < fixedStep);
			}
			Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
			Time.time = frameTime += Time.deltaTime;
			RunStarts();
			Send("Update");
			ResumeCoroutines(c => c.frame < frame && (c.waiting == null || c.waiting is WaitForSeconds && Time.time >= c.resumeTime));
			Send("LateUpdate");
			Input.EndFrame();
			if (pendingLevel.HasValue)
			{
				int level = pendingLevel.Value;
				pendingLevel = null;
				LoadScene(level, true);
			}
		}

		public static void Run(float seconds)
		{
			for (int i = Mathf.RoundToInt(seconds * 60); i > 0 && !quitRequested; i--) Step();
		}

		static void LoadScene(int index, bool sendLoaded)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.isAsset && !go.kept && go.transform.parent == null) DestroyObject(go);
			Application.loadedLevel = index;
			var before = new HashSet<GameObject>(objects);
			holdAwake++;
			try { scenes[index](); }
			finally { holdAwake--; }
			foreach (MonoBehaviour mb in Sorted().Where(b => !before.Contains(b.go))) Awake(mb);
			if (sendLoaded) Send("OnLevelWasLoaded", false);
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Added(Component c)
		{
			if (c is Collider col) Physics.colliders.Add(col);
			if (c is Rigidbody rb) Physics.bodies.Add(rb);
			if (c is MonoBehaviour mb)
			{
				mb.serial = ++serial;
				behaviours.Add(mb);
				sorted = null;
				if (holdAwake == 0) Awake(mb);
			}
		}

		internal static void AwakeHierarchy(GameObject root)
		{
			if (holdAwake > 0) return;
			foreach (MonoBehaviour mb in root.transform.GetComponentsInChildren<MonoBehaviour>()) Awake(mb);
		}

		static void Awake(MonoBehaviour mb)
		{
			if (mb.awoken || mb.go.isAsset || !mb.go.activeInHierarchy) return;
			mb.awoken = true;
			Call(mb, "Awake");
		}

		internal static void DestroyObject(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray()) DestroyObject(child.gameObject);
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			go.destroyed = true;
			go.transform.AttachTo(null);
			objects.RemoveAll(x => ReferenceEquals(x, go));
		}

		internal static void DestroyComponent(Component c)
		{
			c.destroyed = true;
			if (c is Collider col) Physics.colliders.RemoveAll(x => ReferenceEquals(x, col));
			if (c is Rigidbody rb) Physics.bodies.RemoveAll(x => ReferenceEquals(x, rb));
			if (c is MonoBehaviour mb)
			{
				behaviours.RemoveAll(x => ReferenceEquals(x, mb));
				sorted = null;
				StopCoroutines(co => co.owner == mb);
			}
			if (!(c is Transform)) c.go.components.RemoveAll(x => ReferenceEquals(x, c));
		}

		internal static IEnumerable<T> Find<T>()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.isAsset && go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T t) yield return t;
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in Sorted())
				if (!mb.started && mb.awoken && mb.isActiveAndEnabled && !mb.go.isAsset)
				{
					mb.started = true;
					Call(mb, "Start");
				}
		}

		static MonoBehaviour[] Sorted()
		{
			if (sorted == null)
				sorted = behaviours.OrderBy(b => executionOrder.TryGetValue(b.GetType(), out int o) ? o : 0).ThenBy(b => b.serial).ToArray();
			return sorted;
		}

		internal static void Send(string message, bool startedOnly = true)
		{
			foreach (MonoBehaviour mb in Sorted())
				if (mb.isActiveAndEnabled && !mb.go.isAsset && mb.awoken && (mb.started || !startedOnly))
					Call(mb, message);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
			return methods[(type, name)] = m;
		}

		/// <summary>Sends a message to one script, as Unity does: found by name, any access.</summary>
		internal static void Call(MonoBehaviour mb, string message, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), message);
			if (m == null) return;
			try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Log(e.InnerException); }
		}

		public static void Log(Exception e)
		{
			exceptions.Add(e);
			Console.Error.WriteLine("Exception: " + e);
		}

		/// <summary>Sends a physics message to the scripts on a GameObject.</summary>
		internal static void SendTo(GameObject go, string message, object arg)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) Call(mb, message, arg);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var co = new Coroutine { owner = owner, routine = routine, methodName = name };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			co.frame = frame;
			co.fixedStep = fixedStep;
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Log(e); more = false; }
			if (!more) { co.done = true; coroutines.Remove(co); return; }
			co.waiting = co.routine.Current;
			if (co.waiting is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
		}

		static void ResumeCoroutines(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && ready(co)) Advance(co);
		}

		internal static void StopCoroutines(Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in coroutines.Where(which).ToArray())
			{
				co.done = true;
				coroutines.Remove(co);
			}
		}

		internal static void StopCoroutinesIn(GameObject go)
		{
			StopCoroutines(co => co.owner.transform.IsChildOf(go.transform));
		}

		/// <summary>Key, button and axis states, as the player's devices would give them.</summary>
		public static void SetKey(KeyCode key, bool held) { Input.Set("key " + (int)key, held); }
		public static void SetButton(string name, bool held) { Input.Set("button " + name, held); }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		/// <summary>A click, pick or slide on the UI, which the EventSystem carries out in the next frame.</summary>
		public static void Point(Action action) { EventSystems.EventSystem.pointer.Enqueue(action); }
		public static void SetMouseButton(int button, bool held) { Input.Set("mouse " + button, held); }
		/// <summary>The user layers, as the project's tag manager names them.</summary>
		public static void SetLayerName(int layer, string name) { LayerMask.names[layer] = name; }
		public static string PlayerPrefsFile { set { PlayerPrefs.Open(value); } }
	}
}
