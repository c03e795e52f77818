// Part of the stand-in for the Unity engine: the engine's field rules (public or [SerializeField] fields of
// serializable types), used by Instantiate to copy objects and by Resources to read data files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

#pragma warning disable SYSLIB0050 // [Serializable] and [NonSerialized] are the engine's field rules

namespace UnityEngine
{
	internal static class Cloner
	{
		const int MaxDepth = 10; // nested classes, as the engine counts them (array and list elements add none)
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		// ---- the field rules ----

		internal static FieldInfo[] Fields(Type type)
		{
			if (s_Fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
			List<FieldInfo> list = new List<FieldInfo>();
			HashSet<string> seen = new HashSet<string>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || !seen.Add(f.Name)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (Serializable(f.FieldType)) list.Add(f);
				}
			}
			return s_Fields[type] = list.ToArray();
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Plain(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Plain(t.GetGenericArguments()[0]);
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return t.IsSerializable && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t);
		}

		static bool Plain(Type element) { return !element.IsArray && !(element.IsGenericType && element.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(element); }

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static object New(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// What the engine's serializer gives for a field that holds null: an empty string, array or list, or a new
		// plain object; references to engine objects stay null.
		static object Empty(Type t, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (IsList(t)) return Activator.CreateInstance(t);
			if (typeof(Object).IsAssignableFrom(t) || t.IsValueType || depth > MaxDepth) return null;
			object o = New(t);
			foreach (FieldInfo f in Fields(t)) if (f.GetValue(o) == null) f.SetValue(o, Empty(f.FieldType, depth + 1));
			return o;
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Engine.BeginDefer();
			try
			{
				GameObject source = original is Component oc ? oc.m_GameObject : original as GameObject;
				Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				if (source == null)
				{
					Object copy = original is Material m ? new Material(m) : (Object)New(original.GetType());
					if (!(copy is Material)) CopyFields(original, copy, map, 0);
					copy.m_Name = original.m_Name + "(Clone)";
					if (copy is ScriptableObject so) Engine.AwakeScriptable(so);
					return copy;
				}
				GameObject root = CloneObject(source.m_Transform, map);
				foreach (KeyValuePair<object, object> p in new List<KeyValuePair<object, object>>(map))
				{
					if (p.Key is Component src && !(src is Transform)) CopyFields(src, p.Value, map, 0);
				}
				root.m_Name = source.m_Name + "(Clone)";
				Transform t = root.m_Transform;
				t.m_LocalPosition = position ?? source.m_Transform.position;
				t.m_LocalRotation = rotation ?? source.m_Transform.rotation;
				t.m_LocalScale = source.m_Transform.lossyScale;
				return (Object)map[original];
			}
			finally
			{
				Engine.EndDefer();
			}
		}

		static GameObject CloneObject(Transform source, Dictionary<object, object> map)
		{
			GameObject src = source.m_GameObject, go = new GameObject(src.m_Name);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			go.isStatic = src.isStatic;
			map[src] = go;
			Transform t = go.m_Transform;
			map[source] = t;
			t.m_LocalPosition = source.m_LocalPosition;
			t.m_LocalRotation = source.m_LocalRotation;
			t.m_LocalScale = source.m_LocalScale;
			foreach (Component c in src.m_Components.ToArray())
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = Engine.CreateComponent(go, c.GetType());
				map[c] = copy;
				Engine.ComponentAdded(copy);
			}
			foreach (Transform child in source.m_Children.ToArray())
			{
				if (child.m_GameObject.m_Destroyed) continue;
				Transform ct = CloneObject(child, map).m_Transform;
				ct.m_Parent = t;
				t.m_Children.Add(ct);
			}
			return go;
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Fields(source.GetType())) f.SetValue(target, Copy(f.GetValue(source), f.FieldType, map, depth));
		}

		static object Copy(object value, Type type, Dictionary<object, object> map, int depth)
		{
			if (value == null) return Empty(type, depth);
			if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string) return value;
			if (t.IsValueType && t.Namespace == "UnityEngine" && !t.IsSerializable) return value;
			if (depth > MaxDepth) return null;
			if (value is Array a)
			{
				Type e = t.GetElementType();
				Array copy = Array.CreateInstance(e, a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), e, map, depth), i);
				return copy;
			}
			if (IsList(t))
			{
				Type e = t.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) copy.Add(Copy(item, e, map, depth));
				return copy;
			}
			object clone = New(t);
			CopyFields(value, clone, map, depth + 1);
			return clone;
		}

		// ---- data files (JSON) ----

		// Reads an object's fields from JSON keys named like the fields; "$type" names a subclass.
		internal static object Read(JsonElement json, Type type, int depth)
		{
			switch (json.ValueKind)
			{
				case JsonValueKind.Null:
				case JsonValueKind.Undefined:
					return Empty(type, depth);
				case JsonValueKind.String:
					if (type == typeof(string)) return json.GetString();
					if (type.IsEnum) return Enum.Parse(type, json.GetString());
					if (typeof(Object).IsAssignableFrom(type)) return Resources.Reference(json.GetString(), type);
					return Convert.ChangeType(json.GetString(), type, CultureInfo.InvariantCulture);
				case JsonValueKind.Number:
					if (type.IsEnum) return Enum.ToObject(type, json.GetInt64());
					return Convert.ChangeType(json.GetDouble(), type, CultureInfo.InvariantCulture);
				case JsonValueKind.True:
				case JsonValueKind.False:
					return json.GetBoolean();
			}
			if (depth > MaxDepth) return null;
			if (json.ValueKind == JsonValueKind.Array)
			{
				if (type.IsArray || IsList(type))
				{
					Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
					List<object> items = new List<object>();
					foreach (JsonElement item in json.EnumerateArray()) items.Add(Read(item, e, depth));
					if (IsList(type))
					{
						IList list = (IList)Activator.CreateInstance(type);
						foreach (object item in items) list.Add(item);
						return list;
					}
					Array array = Array.CreateInstance(e, items.Count);
					for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
					return array;
				}
				// [x, y, z] for a vector, colour or other struct of numbers, in the order of its fields.
				object v = New(type);
				FieldInfo[] fs = Fields(type);
				int k = 0;
				foreach (JsonElement item in json.EnumerateArray()) if (k < fs.Length) fs[k].SetValue(v, Read(item, fs[k++].FieldType, depth + 1));
				return v;
			}
			if (json.TryGetProperty("$type", out JsonElement typeName)) type = FindType(typeName.GetString(), type);
			object target = New(type);
			ReadInto(json, target, depth);
			return target;
		}

		internal static void ReadInto(JsonElement json, object target, int depth)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				if (json.TryGetProperty(f.Name, out JsonElement value)) f.SetValue(target, Read(value, f.FieldType, depth + 1));
				else if (f.GetValue(target) == null) f.SetValue(target, Empty(f.FieldType, depth + 1));
			}
		}

		internal static Type FindType(string name, Type fallback)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types) if (t != null && t.Name == name && fallback.IsAssignableFrom(t)) return t;
			}
			throw new ArgumentException("No class named " + name);
		}
	}
}
