// Stand-in for Unity's serializer as Instantiate uses it: copies the serialized fields of a component to its clone,
// mapping references to objects inside the cloned hierarchy onto their clones.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class FieldCopier
	{
		static readonly ConcurrentDictionary<Type, FieldInfo[]> cache = new ConcurrentDictionary<Type, FieldInfo[]>();

		// Serialized fields: public or [SerializeField], not static, readonly, const or [NonSerialized].
		// Unity's own (native) components are copied whole: every field of the stand-ins in namespace UnityEngine.
		static FieldInfo[] Fields(Type type)
		{
			return cache.GetOrAdd(type, t =>
			{
				var list = new List<FieldInfo>();
				for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				{
					var native = t.Namespace == "UnityEngine" && t.Assembly == typeof(Object).Assembly;
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly && !f.IsNotSerialized && (native || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
							list.Add(f);
				}
				return list.ToArray();
			});
		}
		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
			return t.IsClass && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract;
		}

		internal static void Copy(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
			CopyFields(src, dst, map, 0);
		}
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (var f in Fields(src.GetType())) f.SetValue(dst, Value(f.GetValue(src), f.FieldType, map, depth));
		}
		static object Value(object v, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return o.destroyed ? null : map.TryGetValue(o, out var m) ? m : o;
			if (type.IsPrimitive || type.IsEnum || v is string || type.IsValueType) return v;
			if (depth > 7) return null;
			if (v is Array a)
			{
				var et = type.GetElementType();
				var r = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Value(a.GetValue(i), et, map, depth + 1), i);
				return r;
			}
			if (v is IList list && type.IsGenericType)
			{
				var et = type.GetGenericArguments()[0];
				var r = (IList)Activator.CreateInstance(type);
				foreach (var x in list) r.Add(Value(x, et, map, depth + 1));
				return r;
			}
			var copy = NewInstance(v.GetType());
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		// A new object of type t, as a serializer makes one: by its parameterless constructor, public or not, or uninitialized without one.
		internal static object NewInstance(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
