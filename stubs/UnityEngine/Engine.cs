// Stand-in for the Unity engine (UnityEngine.dll): the player loop the host drives, scenes, time,
// settings, input, screen and logging. Written for this project from its callers; not Unity's code.
// Engine is the stand-in's own entry point for the host (the part the Unity player plays).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly ConcurrentQueue<string[]> nativeMessages = new ConcurrentQueue<string[]>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static List<Component> loadingScene;
		static string pendingScene;
		internal static double now, fixedNow, levelStart;
		internal static bool inFixedStep;
		internal static int frameCount;
		internal static string activeScene = "";

		/// <summary>Errors logged and exceptions thrown by scripts, which Unity logs and goes on.</summary>
		public static readonly List<string> errors = new List<string>();
		public static bool quitRequested;

		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float rate;
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>A GameObject kept out of the scene: no messages, not found by Find, kept across loads.</summary>
		public static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.prefab = true;
			return go;
		}

		/// <summary>As UnitySendMessage from a native plug-in: delivered on the main thread next frame.</summary>
		public static void PostNativeMessage(string gameObject, string method, string message)
		{
			nativeMessages.Enqueue(new[] { gameObject, method, message });
		}

		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null && !go.kept && !go.prefab) go.DestroyTree();
			}
			activeScene = name;
			levelStart = now;
			loadingScene = new List<Component>();
			try { build(); }
			finally
			{
				List<Component> loaded = loadingScene;
				loadingScene = null;
				foreach (Component c in loaded) if (!c.destroyed && !c.awoken && c.gameObject.activeInHierarchy) Awaken(c);
			}
		}

		internal static void RequestScene(string name) { pendingScene = name; }

		/// <summary>One frame of the player loop.</summary>
		public static void Frame(float deltaTime)
		{
			frameCount++;
			Time.deltaTime = deltaTime;
			now += deltaTime;
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
			for (int count = nativeMessages.Count; count > 0 && nativeMessages.TryDequeue(out string[] m); count--)
			{
				GameObject target = GameObject.Find(m[0]);
				if (target) target.SendMessage(m[1], m[2]);
				else Debug.LogError("native message for missing object " + m[0] + "." + m[1]);
			}
			foreach (MonoBehaviour b in Behaviours())
			{
				if (!b.started && b.isActiveAndEnabled)
				{
					b.started = true;
					Send(b, "Start");
				}
			}
			inFixedStep = true;
			while (fixedNow + Time.fixedDeltaTime <= now + 1e-9)
			{
				fixedNow += Time.fixedDeltaTime;
				foreach (MonoBehaviour b in Behaviours()) if (b.started && b.isActiveAndEnabled) Send(b, "FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			inFixedStep = false;
			foreach (MonoBehaviour b in Behaviours()) if (b.started && b.isActiveAndEnabled) Send(b, "Update");
			foreach (Coroutine c in coroutines.ToArray()) if (c.lastFrame != frameCount) c.Step();
			coroutines.RemoveAll(c => c.done);
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.due > now + 1e-9 || !invokes.Contains(i)) continue;
				if (i.rate < 0) invokes.Remove(i); else i.due += Math.Max(i.rate, 1e-3);
				Send(i.owner, i.method);
			}
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				Object.DestroyImmediate(o);
			}
			Input.EndFrame();
		}

		/// <summary>Ends every object and clears the loop, as a fresh start of the player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in gameObjects.ToArray()) if (!go.destroyed && go.transform.parent == null) go.DestroyTree();
			gameObjects.Clear();
			components.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			nativeMessages.Clear();
			scenes.Clear();
			errors.Clear();
			pendingScene = null;
			activeScene = "";
			now = fixedNow = levelStart = 0;
			frameCount = 0;
			quitRequested = false;
			Input.acceleration = Vector3.zero;
			PlayerPrefs.Reload();
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour b && !b.destroyed && b.awoken) yield return b;
			}
		}

		internal static void Created(Component c)
		{
			components.Add(c);
			if (c.gameObject.IsPrefab) return;
			if (loadingScene != null) loadingScene.Add(c);
			else if (c.gameObject.activeInHierarchy) Awaken(c);
		}

		static void Awaken(Component c)
		{
			c.awoken = true;
			Send(c, "Awake");
			if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed) continue;
				if (active && !c.awoken) Awaken(c);
				else if (c is Behaviour b && b.enabled && c.awoken) Send(c, active ? "OnEnable" : "OnDisable");
				if (!active) StopCoroutines(c);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
			}
		}

		internal static void Forget(Component c)
		{
			components.Remove(c);
			StopCoroutines(c);
			invokes.RemoveAll(i => i.owner == c);
		}

		static void StopCoroutines(Component owner)
		{
			foreach (Coroutine co in coroutines) if (co.owner == owner) co.done = true;
		}

		internal static MethodInfo Find(Type type, string name, int argumentCount)
		{
			string key = type.FullName + ":" + name + ":" + argumentCount;
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == argumentCount) { found = m; break; }
				}
			}
			methods[key] = found;
			return found;
		}

		/// <summary>Calls a script's method by name, as Unity's messages do; its exceptions are logged.</summary>
		internal static void Send(Component c, string method, params object[] args)
		{
			MethodInfo m = Find(c.GetType(), method, args.Length);
			if (m == null) return;
			try { m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}

	public static class Time
	{
		/// <summary>
		/// Always the frame's delta, even inside FixedUpdate, where Unity returns fixedDeltaTime
		/// instead.
		/// </summary>
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get { return (float)(Engine.inFixedStep ? Engine.fixedNow : Engine.now); } }
		public static float timeSinceLevelLoad { get { return (float)(Engine.now - Engine.levelStart); } }
	}

	public enum RuntimePlatform { WindowsEditor, Android, IPhonePlayer }

	public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English }

	public enum KeyCode { None, Escape }

	public static class Application
	{
		public static string version { get; set; } = "1.0";
		public static string productName { get; set; } = "WifiDrone";
		public static string persistentDataPath { get; set; } =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WifiDrone");
		/// <summary>
		/// Always Android in this stub, whereas Unity reports the platform the player is actually
		/// running on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			// Only sets a flag for the host to read; Unity shuts the player down.
			Engine.quitRequested = true;
		}

		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
	}

	/// <summary>Settings kept in a file under persistentDataPath, so they outlive a restart.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
					}
				}
				return values;
			}
		}

		internal static void Reload() { values = null; }

		/// <summary>
		/// Rewrites the whole file on every set, whereas Unity keeps changes in memory until
		/// PlayerPrefs.Save or quit.
		/// </summary>
		static void Set(string key, string value)
		{
			Values[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values) lines.Add(pair.Key + "\t" + pair.Value);
			File.WriteAllLines(FilePath, lines);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out string s) && int.TryParse(s, out int v) ? v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out string s) ? s : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static void SetString(string key, string value) { Set(key, value); }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static Vector3 acceleration { get; set; }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		/// <summary>The host presses a key for the next frame.</summary>
		public static void PressKey(KeyCode key) { down.Add(key); }
		internal static void EndFrame() { down.Clear(); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed numbers that the host may set, whereas Unity reports the real screen size.
		/// </summary>
		public static int width { get; set; } = 1344;
		public static int height { get; set; } = 756;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }

		public static void LogError(object message)
		{
			Engine.errors.Add(Convert.ToString(message));
			Console.Error.WriteLine(message);
		}

		public static void LogException(Exception e) { LogError(e); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
		public static void LoadScene(string name) { Engine.RequestScene(name); }
		/// <summary>
		/// Returns nothing and loads on the next frame like LoadScene, whereas Unity returns an
		/// AsyncOperation for the load.
		/// </summary>
		public static void LoadSceneAsync(string name) { Engine.RequestScene(name); }
	}
}
