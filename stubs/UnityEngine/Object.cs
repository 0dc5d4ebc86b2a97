// Stand-in of the Unity engine (UnityEngine.Object): names, Unity's "fake null" after Destroy,
// Instantiate (clones a GameObject hierarchy with its components' field values), Destroy at the
// end of the frame, DontDestroyOnLoad, FindObjectOfType(s).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string _name = "";

		public string name {
			get { return GetName(); }
			set { SetName(value); }
		}
		internal virtual string GetName() { return _name; }
		internal virtual void SetName(string value) { _name = value; }

		public static bool operator ==(Object x, Object y) {
			bool xNull = (object)x == null || x.destroyed;
			bool yNull = (object)y == null || y.destroyed;
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object other) {
			if (other == null) return this == null;
			Object o = other as Object;
			return (object)o != null && this == o;
		}
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		public static void Destroy(Object obj) {
			if (obj == null) return;
			Engine.MarkDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target) {
			if (target == null) return;
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// In this stub, a GameObject or component anywhere in a hierarchy marks its root to be
			// kept. Unity only honours DontDestroyOnLoad for root GameObjects or components on
			// them, and for anything else it logs a warning and does nothing.
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object {
			foreach (Object o in Engine.FindActive(typeof(T))) return (T)o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> list = new List<T>();
			foreach (Object o in Engine.FindActive(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null, false); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object {
			if (original == null) throw new ArgumentException("Instantiate was given no object to copy");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			// In this stub, an object that is neither a GameObject nor a Component is a shallow
			// field copy. It keeps its name without "(Clone)" and shares arrays and lists with the
			// original. Unity instead copies its serialized data and appends "(Clone)" to the
			// name.
			if (source == null) return (T)((Object)original).MemberwiseClone();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(source, map);
			clone.name = source.name + "(Clone)";
			if (parent == null || worldPositionStays) {   // else the original's local values, under the new parent
				Transform st = source.transform, ct = clone.transform;
				ct.localPosition = st.position;
				ct.localRotation = st.rotation;
				ct.localScale = st.lossyScale;
			}
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
			if (parent != null) clone.transform.SetParentSilently(parent, worldPositionStays);
			if (clone.activeInHierarchy) Engine.Activate(clone);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.name, false);
			go.activeSelfValue = source.activeSelfValue;
			map[source] = go;
			Transform st = source.transform, t = go.transform;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			for (int i = 1; i < source.components.Count; i++) {
				Component c = source.components[i];
				if (c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)copy).enabledValue = b.enabledValue;
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.children.ToArray()) {
				if (child.gameObject.destroyed) continue;
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.SetParentSilently(t, false);
			}
			return go;
		}

		// copy of the component's own fields (the engine's bookkeeping, [NonSerialized] fields and
		// delegates excepted); arrays, lists and [Serializable] class instances are copied, and references
		// to objects of the cloned hierarchy point at their clones
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			for (Type type = from.GetType(); type != null && type != typeof(Transform) && type != typeof(MonoBehaviour)
					&& type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
				CopyDeclaredFields(type, from, to, map);
		}

		static void CopyDeclaredFields(Type type, object from, object to, Dictionary<Object, Object> map) {
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				f.SetValue(to, Remap(f.GetValue(from), map));
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map) {
			if (value is Object o) {
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (value is Array array) {
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			// an instance of a [Serializable] class of the game or a plug-in is copied as its fields
			if (value != null && value.GetType().IsClass && value.GetType().IsDefined(typeof(SerializableAttribute), false)
					&& value.GetType().Assembly != typeof(object).Assembly) {
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
				for (Type type = value.GetType(); type != null && type != typeof(object); type = type.BaseType)
					CopyDeclaredFields(type, value, copy, map);
				return copy;
			}
			return value;
		}
	}
}
