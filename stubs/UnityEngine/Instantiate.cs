// Stand-in for the Unity engine: Object.Instantiate, cloning objects with their serialized fields and remapped references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public partial class Object
	{
		// Unity's serializer stops at this depth of nested plain classes.
		const int k_MaxDepth = 7;

		public static Object Instantiate(Object original)
		{
			return Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, true, position, rotation);
		}

		static Object Clone(Object original, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (!IsAlive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			Component component = original as Component;
			GameObject go = (object)component != null ? component.m_GameObject : original as GameObject;
			if ((object)go == null)
			{
				Object copy = (Object)CreateBlank(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}

			List<GameObject> made = new List<GameObject>();
			GameObject clone = CloneHierarchy(go, null, map, made);
			clone.m_Name = go.m_Name + "(Clone)";
			Transform t = clone.m_Transform;
			t.m_LocalPosition = setPose ? position : go.m_Transform.position;
			t.m_LocalRotation = setPose ? rotation : go.m_Transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map, 0);
			foreach (GameObject g in made)
				g.m_Constructing = false;
			clone.RefreshActivation();
			return (object)component != null ? map[component] : clone;
		}

		static GameObject CloneHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
		{
			GameObject dst = new GameObject(src.m_Name, true);
			made.Add(dst);
			map[src] = dst;
			map[src.m_Transform] = dst.m_Transform;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.m_Tag = src.m_Tag;
			dst.m_Layer = src.m_Layer;
			Transform t = dst.m_Transform;
			t.m_LocalPosition = src.m_Transform.m_LocalPosition;
			t.m_LocalRotation = src.m_Transform.m_LocalRotation;
			t.m_LocalScale = src.m_Transform.m_LocalScale;
			if ((object)parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component c in src.m_Components)
			{
				if (c is Transform)
					continue;
				Component cc = (Component)CreateBlank(c.GetType());
				dst.Attach(cc);
				Behaviour b = c as Behaviour;
				if ((object)b != null)
					((Behaviour)cc).m_Enabled = b.m_Enabled;
				map[c] = cc;
			}
			foreach (Transform child in src.m_Transform.m_Children)
				CloneHierarchy(child.m_GameObject, t, map, made);
			return dst;
		}

		// Like Unity, a script without a parameterless constructor is still made, its own constructor not run.
		internal static object CreateBlank(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				object o = RuntimeHelpers.GetUninitializedObject(type);
				// The engine's base classes are constructed as usual; the script's own fields stay unset.
				for (Type t = type.BaseType; t != null; t = t.BaseType)
				{
					ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					if (ctor != null)
					{
						ctor.Invoke(o, null);
						break;
					}
				}
				return o;
			}
		}

		// The engine's own bookkeeping lives in these types and is set up by the clone itself.
		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(Transform) || t == typeof(GameObject) || t == typeof(object) || t == typeof(ValueType);
		}

		// The game's scripts are copied as Unity serializes them (public or [SerializeField] fields);
		// the stand-ins' own types (engine, plugins) keep their whole state, as the native engine does.
		static bool IsScriptType(Type t)
		{
			return t.Assembly.GetName().Name == "Assembly-CSharp";
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool script = IsScriptType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((script && f.IsInitOnly) || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsCopyable(f.FieldType, script))
						continue;
					if (script && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
						continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
				}
			}
		}

		// As Unity's serializer does for a new script object: a serialized field of the game's that is
		// null gets an empty value (string "", empty array or List, a new [Serializable] object).
		internal static void FillSerializedFields(object obj, int depth)
		{
			for (Type t = obj.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
			{
				if (!IsScriptType(t))
					continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
						|| typeof(Object).IsAssignableFrom(ft) || ft.IsValueType || !IsCopyable(ft, true) || f.GetValue(obj) != null)
						continue;
					if (ft == typeof(string))
						f.SetValue(obj, "");
					else if (ft.IsArray)
						f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType)
						f.SetValue(obj, Activator.CreateInstance(ft));
					else if (depth < k_MaxDepth)
					{
						object value = CreateBlank(ft);
						FillSerializedFields(value, depth + 1);
						f.SetValue(obj, value);
					}
				}
			}
		}

		static bool IsCopyable(Type t, bool script)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (typeof(Delegate).IsAssignableFrom(t))
				return false;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsCopyable(t.GetElementType(), script);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsCopyable(t.GetGenericArguments()[0], script);
			if (t.Assembly == typeof(Object).Assembly)
				return true;
			if (t.IsValueType)
				return !script || t.IsDefined(typeof(SerializableAttribute), false);
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null field stays null in the clone. Unity's serializer gives a null string, array,
			// List or [Serializable] object field an empty value after a copy.
			if (value == null)
				return null;
			Object uo = value as Object;
			if ((object)uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is decimal)
				return value;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, map, depth));
				return copy;
			}
			if (!IsCopyable(t, false) || t.Assembly == typeof(Object).Assembly)
				return value;
			if (t.IsValueType)
			{
				// the boxed value is already a copy: remap what it refers to
				if (depth < k_MaxDepth)
					CopyFields(value, value, map, depth + 1);
				return value;
			}
			if (depth >= k_MaxDepth)
				return null;
			// The copy takes the value's runtime type, so a derived instance stays derived.
			// Unity's serializer, without SerializeReference, rebuilds it as the field's declared
			// type.
			object obj = CreateBlank(t);
			CopyFields(value, obj, map, depth + 1);
			return obj;
		}
	}
}
