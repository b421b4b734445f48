// Stand-in for the Unity engine (UnityEngine.dll): objects, GameObjects and components, with the
// lifecycle messages Unity sends. Written for this project from its callers; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null)) return ReferenceEquals(b, null) || b.destroyed;
			if (ReferenceEquals(b, null)) return a.destroyed;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
			GameObject clone = GameObject.CloneTree(source);
			if (original is GameObject) return (T)(object)clone;
			return (T)(object)clone.GetComponent(original.GetType());
		}

		/// <summary>Active scene objects of that type.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			// Only components are searched, so asking for GameObject gives an empty array, whereas
			// Unity returns the active GameObjects.
			foreach (Component c in Engine.components.ToArray())
			{
				if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy && !c.gameObject.IsPrefab) found.Add(t);
			}
			return found.ToArray();
		}

		public static void Destroy(Object o) { if (o) Engine.destroyQueue.Add(o); }

		public static void DestroyImmediate(Object o)
		{
			if (!o) return;
			if (o is GameObject go) go.DestroyTree();
			else ((Component)o).DestroySelf();
		}

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? ((Component)o).gameObject;
			// Marks the root of whatever hierarchy the object is in, whereas Unity acts only on
			// root objects and logs a warning for a child.
			go.transform.root.gameObject.kept = true;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		internal bool awoken;
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

		internal bool Live { get { return !destroyed && !gameObject.IsPrefab; } }

		internal virtual void DestroySelf()
		{
			if (destroyed) return;
			if (this is Behaviour b && awoken && gameObject.activeInHierarchy && b.enabled) Engine.Send(this, "OnDisable");
			if (awoken) Engine.Send(this, "OnDestroy");
			destroyed = true;
			gameObject.components.Remove(this);
			Engine.Forget(this);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (awoken && Live && gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled { get { return isEnabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = this, routine = routine };
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(Coroutine routine) { routine.done = true; }

		public void Invoke(string method, float time) { InvokeRepeating(method, time, -1); }

		public void InvokeRepeating(string method, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = method, due = Engine.now + time, rate = repeatRate });
		}
	}

	/// <summary>Handle of a running coroutine; steps after Update each frame.</summary>
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal double resumeAt;
		internal object waitingFor;
		internal int lastFrame = -1;

		internal void Step()
		{
			if (done) return;
			if (waitingFor is Coroutine inner && !inner.done) return;
			if (Engine.now < resumeAt) return;
			lastFrame = Engine.frameCount;
			try
			{
				if (!routine.MoveNext()) { done = true; return; }
			}
			catch (Exception e) { done = true; Debug.LogException(e); return; }
			waitingFor = routine.Current;
			resumeAt = routine.Current is WaitForSeconds w ? Engine.now + w.seconds : 0;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool kept, prefab;
		bool active = true;

		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			Attach(new Transform());
			Engine.gameObjects.Add(this);
			foreach (Type t in types) AddComponent(t);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		internal bool IsPrefab { get { return transform.root.gameObject.prefab; } }

		void Attach(Component c)
		{
			c.gameObject = this;
			if (c is Transform t)
			{
				if (transform != null)
				{
					Transform old = transform, oldParent = old.parent;
					t.CopyPlacement(old);
					old.SetParent(null);
					t.SetParent(oldParent);
					foreach (Transform child in old.children.ToArray()) child.SetParent(t);
					components.Remove(old);
				}
				transform = t;
				components.Insert(0, t);
			}
			else components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			if (type == typeof(RectTransform) && transform is RectTransform) return transform;
			// Only UI types get an added RectTransform; RequireComponent attributes are not read
			// here, whereas Unity adds the components they name.
			if (type.Namespace == "UnityEngine.UI" && !(transform is RectTransform)) AddComponent(typeof(RectTransform));
			Component c = (Component)Activator.CreateInstance(type, true);
			Serialization.Prepare(c);
			Attach(c);
			Engine.Created(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components) if (c is T t) found.Add(t);
			return found.ToArray();
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			Collect(found);
			return found.ToArray();
		}

		void Collect<T>(List<T> found)
		{
			if (!activeInHierarchy) return;
			foreach (Component c in components) if (c is T t) found.Add(t);
			foreach (Transform child in transform.children) child.gameObject.Collect(found);
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool wasActive = activeInHierarchy;
			active = value;
			if (wasActive != activeInHierarchy && !IsPrefab) Engine.ActivationChanged(this, activeInHierarchy);
		}

		public void SendMessage(string method, object value)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour)) continue;
				if (value != null && Engine.Find(c.GetType(), method, 1) != null) Engine.Send(c, method, value);
				else if (Engine.Find(c.GetType(), method, 0) != null) Engine.Send(c, method);
				else continue;
				received = true;
			}
			if (!received) Debug.LogError("SendMessage " + method + " has no receiver on " + name);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.gameObjects)
			{
				// The name is matched whole, whereas Unity reads a '/' in it as a path through the
				// hierarchy.
				if (go.name == name && !go.destroyed && !go.IsPrefab && go.activeInHierarchy) return go;
			}
			return null;
		}

		internal void DestroyTree()
		{
			if (destroyed) return;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
			foreach (Component c in components.ToArray()) if (!(c is Transform)) c.DestroySelf();
			transform.SetParent(null);
			destroyed = true;
			transform.destroyed = true;
			Engine.gameObjects.Remove(this);
		}

		/// <summary>Deep copy of a hierarchy with its components; references inside it point into the copy.</summary>
		internal static GameObject CloneTree(GameObject source)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> created = new List<Component>();
			GameObject root = Copy(source, null, map, created);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component from) Serialization.CopyFields(from, (Component)pair.Value, map);
			}
			foreach (Component c in created) Engine.Created(c);
			return root;
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> created)
		{
			GameObject go = new GameObject(source.name);
			go.active = source.active;
			if (source.transform is RectTransform) go.AddComponent<RectTransform>();
			if (parent != null) go.transform.SetParent(parent);
			go.transform.CopyPlacement(source.transform);
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
				created.Add(copy);
			}
			foreach (Transform child in source.transform.children) Copy(child.gameObject, go.transform, map, created);
			return go;
		}
	}

	/// <summary>What Unity's serializer does to a script's fields: new objects get their serializable
	/// members filled in, and Instantiate copies them with references remapped into the copy.</summary>
	static class Serialization
	{
		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != typeof(Component) && t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool engine = t.Assembly == typeof(Object).Assembly;
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (engine && t == typeof(Transform)) continue;
					yield return f;
				}
			}
		}

		internal static void Prepare(Component c)
		{
			if (c.GetType().Assembly == typeof(Object).Assembly) return;
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				if (f.GetValue(c) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
				else if (t.IsClass && t.IsSerializable && !(t.Namespace ?? "").StartsWith("System") && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(c, Activator.CreateInstance(t));
			}
		}

		internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				object value = f.GetValue(from);
				// A UnityEvent comes out new and empty, and an array is cloned shallowly with no
				// remapping of its elements, whereas Unity's copy keeps persistent listeners and
				// remaps references held in arrays.
				if (value is Object o && !ReferenceEquals(o, null) && map.TryGetValue(o, out Object mapped)) value = mapped;
				else if (value is Events.UnityEventBase) value = Activator.CreateInstance(value.GetType());
				else if (value is Array a) value = a.Clone();
				// Every other value, lists and serializable class instances among them, is stored
				// in the copy as the same reference, whereas Unity's Instantiate gives the copy
				// its own instances.
				f.SetValue(to, value);
			}
		}
	}
}
