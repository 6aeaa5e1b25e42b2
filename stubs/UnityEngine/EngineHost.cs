// Host side of the engine stand-in (not a Unity member): the frame loop and the device that the example and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Drives the scene objects listed in s_Objects from static lists, and nothing runs between
	/// calls to Frame, RunFrames or RunUntil. Each Frame advances scaled time by the fixed
	/// DeltaTime. Messages are looked up by reflection, cached per type, name and argument count,
	/// and called synchronously. An exception thrown inside one goes to Errors and Log, and the
	/// frame goes on. Unlike Unity, FixedUpdate runs exactly once per frame whatever the time step.
	/// OnLevelWasLoaded gets the order in which a scene name was first loaded rather than a build
	/// index, and a loaded scene adds no objects. All of this state stays until Reset.
	/// </summary>
	public static class EngineHost
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, bool>> s_PendingLoads = new List<KeyValuePair<string, bool>>();
		static readonly List<string> s_SceneOrder = new List<string>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		static int s_MovieFramesLeft;

		// Settings.
		public static float DeltaTime = 1f / 30f;
		public static string PersistentDataPath;

		// What happened.
		public static int FrameCount { get; private set; }
		public static int QualityLevel;
		public static readonly List<string> Log = new List<string>();
		public static readonly List<Exception> Errors = new List<Exception>(); // exceptions thrown by game code inside messages
		public static readonly List<string> LoadedScenes = new List<string>();
		public static readonly List<string> SceneLoads = new List<string>();
		public static readonly List<string> MoviesPlayed = new List<string>();

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float rate;
		}

		// Forgets every object (without sending messages), the scenes, the log and the timers; settings back to defaults.
		public static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_PendingLoads.Clear();
			s_SceneOrder.Clear();
			s_MovieFramesLeft = 0;
			DeltaTime = 1f / 30f;
			PersistentDataPath = null;
			FrameCount = 0;
			QualityLevel = 0;
			Log.Clear();
			Errors.Clear();
			LoadedScenes.Clear();
			SceneLoads.Clear();
			MoviesPlayed.Clear();
			Time.s_Time = 0f;
			Time.s_DeltaTime = 0f;
			Time.timeScale = 1f;
			Application.targetFrameRate = -1;
			QualitySettings.vSyncCount = 1;
			Screen.width = 1080;
			Screen.height = 1920;
			Screen.dpi = 420f;
			SystemInfo.deviceUniqueIdentifier = "standin-device";
			Input.touches = new Touch[0];
			Input.mousePosition = Vector3.zero;
			Random.seed = 0;
			Resources.s_Cache.Clear();
		}

		// One frame: Start, FixedUpdate, Update, coroutines, Invokes, LateUpdate, OnGUI, end-of-frame
		// coroutines, then the destroys and scene loads that are due.
		public static void Frame()
		{
			FrameCount++;
			WWW.WaitForInFlight(DeltaTime);
			Time.s_DeltaTime = DeltaTime * Time.timeScale;
			Time.s_Time += Time.s_DeltaTime;
			if (s_MovieFramesLeft > 0 && --s_MovieFramesLeft == 0) SetFocus(true);
			foreach (MonoBehaviour mb in Behaviours())
				if (IsOn(mb) && !mb.m_Started)
				{
					mb.m_Started = true;
					IEnumerator routine = Send(mb, "Start") as IEnumerator;
					if (routine != null) StartCoroutine(mb, routine);
				}
			SendToStarted("FixedUpdate");
			SendToStarted("Update");
			RunCoroutines(false);
			RunInvokes();
			SendToStarted("LateUpdate");
			SendToStarted("OnGUI");
			RunCoroutines(true);
			RunDestroys();
			RunSceneLoads();
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) Frame();
		}

		// Runs frames until the condition holds (checked before each frame), at most maxFrames.
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		public static void SetFocus(bool focus) { SendToAwake("OnApplicationFocus", focus); }
		public static void Pause(bool paused) { SendToAwake("OnApplicationPause", paused); }
		public static void Quit() { SendToAwake("OnApplicationQuit", null); }

		static bool IsOn(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_On; }

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_Objects.ToArray())
				foreach (Component c in go.m_Components)
					if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}

		static void SendToStarted(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (IsOn(mb) && mb.m_Started) Send(mb, message);
		}

		static void SendToAwake(string message, object arg)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy)
				{
					if (arg == null) Send(mb, message);
					else Send(mb, message, arg);
				}
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Errors.Add(e);
			Log.Add(e.GetType().Name + ": " + e.Message);
			Console.Error.WriteLine(e);
		}

		// Messages by name, private or public, as Unity sends them. Returns what the method returned.
		internal static object Send(MonoBehaviour target, string method) { return Call(target, method, new object[0]); }
		internal static object Send(MonoBehaviour target, string method, object arg) { return Call(target, method, new object[] { arg }); }

		static object Call(MonoBehaviour target, string method, object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), method, args.Length);
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (Exception e) { Report(e); return null; }
		}

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.AssemblyQualifiedName + "|" + name + "|" + argCount;
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length == argCount)
					{
						found = m;
						break;
					}
			s_Methods[key] = found;
			return found;
		}

		// Coroutines.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.m_GameObject.activeInHierarchy)
			{
				Debug.Log("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			object current;
			try
			{
				if (!c.m_Routine.MoveNext())
				{
					c.m_Done = true;
					return;
				}
				current = c.m_Routine.Current;
			}
			catch (Exception e)
			{
				Report(e);
				c.m_Done = true;
				return;
			}
			c.m_WaitFrame = FrameCount;
			c.m_Wait = current;
			if (current is IEnumerator) c.m_Wait = StartCoroutine(c.m_Owner, (IEnumerator)current);
			if (current is WaitForSeconds) c.m_ResumeTime = Time.time + ((WaitForSeconds)current).m_Seconds;
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object wait = c.m_Wait;
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || c.m_WaitFrame >= FrameCount) return false;
			if (wait is WaitForSeconds) return Time.time >= c.m_ResumeTime;
			if (wait is WWW) return ((WWW)wait).isDone;
			if (wait is Coroutine) return ((Coroutine)wait).m_Done;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy) c.m_Done = true;
				else if (Ready(c, endOfFrame)) Step(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Coroutines)
				if (c.m_Owner == owner) c.m_Done = true;
		}

		// Invoke and InvokeRepeating (scaled time).
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(e => ReferenceEquals(e.owner, owner) && e.method == method);
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(e) || Time.time < e.time) continue;
				if (e.rate > 0f) e.time += e.rate;
				else s_Invokes.Remove(e);
				if (e.owner.m_Destroyed) s_Invokes.Remove(e);
				else if (FindMethod(e.owner.GetType(), e.method, 0) == null)
					Debug.Log("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
				else Send(e.owner, e.method);
			}
		}

		// Destroy.
		internal static void ScheduleDestroy(Object obj, float time)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, time));
		}

		static void RunDestroys()
		{
			while (true)
			{
				int i = s_Destroys.FindIndex(d => d.Value <= Time.time);
				if (i < 0) return;
				Object obj = s_Destroys[i].Key;
				s_Destroys.RemoveAt(i);
				DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj)) return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				DestroyTree(go);
				Transform t = go.m_Transform;
				if (!ReferenceEquals(t.m_Parent, null)) RemoveItem(t.m_Parent.m_Children, t);
				t.m_Parent = null;
			}
			else if (component is Transform)
				Debug.Log("Destroying the transform component is not permitted. Destroy the game object instead.");
			else if (component != null)
			{
				DestroyComponent(component);
				RemoveItem(component.m_GameObject.m_Components, component);
			}
			else obj.m_Destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
			foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
			go.m_Destroyed = true;
			RemoveItem(s_Objects, go);
		}

		// By reference: a destroyed object equals every other destroyed one.
		static void RemoveItem<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0) list.RemoveAt(i);
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.m_Destroyed)
			{
				if (mb.m_On)
				{
					mb.m_On = false;
					Send(mb, "OnDisable");
				}
				if (mb.m_Awoken) Send(mb, "OnDestroy");
				StopCoroutines(mb);
			}
			c.m_Destroyed = true;
		}

		// Scenes: a load takes effect at the end of the current frame (or of the next frame when asked
		// outside a frame). A scene brings no objects.
		internal static void LoadScene(string name, bool additive)
		{
			SceneLoads.Add(name);
			if (!s_SceneOrder.Contains(name)) s_SceneOrder.Add(name);
			s_PendingLoads.Add(new KeyValuePair<string, bool>(name, additive));
		}

		internal static bool UnloadScene(string name)
		{
			return LoadedScenes.Remove(name);
		}

		static void RunSceneLoads()
		{
			while (s_PendingLoads.Count > 0)
			{
				KeyValuePair<string, bool> load = s_PendingLoads[0];
				s_PendingLoads.RemoveAt(0);
				if (!load.Value)
				{
					foreach (GameObject go in s_Objects.ToArray())
						if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
					LoadedScenes.Clear();
				}
				LoadedScenes.Add(load.Key);
				SendToAwake("OnLevelWasLoaded", s_SceneOrder.IndexOf(load.Key));
			}
		}

		// Handheld.PlayFullScreenMovie: focus goes while the movie plays and comes back three frames later.
		internal static void PlayMovie(string path)
		{
			MoviesPlayed.Add(path);
			SetFocus(false);
			s_MovieFramesLeft = 3;
		}
	}
}
