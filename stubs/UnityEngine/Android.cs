// Stand-in for the Unity engine (UnityEngine.dll): AndroidJavaClass and AndroidJavaObject, which here
// call stand-in "Java" classes that plug-in stand-ins register by their Java class name. Written for
// this project from its callers; not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();
		internal readonly object instance;
		internal readonly Type type;

		/// <summary>A plug-in stand-in makes its class reachable by its Java name.</summary>
		public static void Register(string className, Type standIn) { classes[className] = standIn; }

		internal AndroidJavaObject(Type type, object instance)
		{
			this.type = type;
			this.instance = instance;
		}

		protected AndroidJavaObject(string className)
		{
			if (!classes.TryGetValue(className, out type)) throw new Exception("java.lang.ClassNotFoundException: " + className);
		}

		object Dispatch(object target, string method, object[] args)
		{
			BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
			foreach (MethodInfo m in type.GetMethods(flags))
			{
				if (m.Name == method && m.GetParameters().Length == args.Length)
				{
					try { return m.Invoke(target, args); }
					catch (TargetInvocationException e) { throw e.InnerException; }
				}
			}
			throw new Exception("java.lang.NoSuchMethodError: " + type.Name + "." + method);
		}

		static T Wrap<T>(object result)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(result == null ? null : new AndroidJavaObject(result.GetType(), result));
			return (T)result;
		}

		public void Call(string method, params object[] args) { Dispatch(instance, method, args); }
		public T CallStatic<T>(string method, params object[] args) { return Wrap<T>(Dispatch(null, method, args)); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
