// Stand-in of the Unity engine (Transform): the hierarchy (parent, children, Find by path) and
// local/world position, rotation and scale (world = the parents' translation, rotation and scale
// applied in turn to the local values).
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent {
			get { return parentValue; }
			set { SetParent(value, true); }
		}
		/// <summary>
		/// This is internal here, as are rotation and lossyScale below, whereas Unity's
		/// Transform.root, rotation and lossyScale are public and rotation can be set there.
		/// </summary>
		internal Transform root {
			get {
				Transform t = this;
				while (t.parentValue != null) t = t.parentValue;
				return t;
			}
		}
		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range throws the List's ArgumentOutOfRangeException here, whereas Unity
		/// throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays) {
			if (parent == parentValue) return;
			bool was = gameObject.activeInHierarchy;
			SetParentSilently(parent, worldPositionStays);
			bool now = gameObject.activeInHierarchy;
			if (was != now) {
				if (now) Engine.Activate(gameObject);
				else Engine.Deactivate(gameObject);
			}
		}

		internal void SetParentSilently(Transform parent, bool worldPositionStays) {
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = parent;
			if (parent != null) parent.children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}

		public void DetachChildren() {
			foreach (Transform child in children.ToArray()) child.SetParent(null, true);
		}

		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) {
				Transform next = null;
				foreach (Transform child in t.children)
					if (child.name == part && !child.destroyed) { next = child; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		// ---- space conversions ----
		public Vector3 position {
			get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
			set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}
		internal Quaternion rotation {
			get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		internal Vector3 lossyScale {
			get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
		}
		/// <summary>
		/// Only the local Euler angles exist here, but Unity also has the world-space eulerAngles
		/// property.
		/// </summary>
		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentValue == null ? v : parentValue.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 position) {
			Vector3 p = parentValue == null ? position : parentValue.InverseTransformPoint(position);
			return Unscale(Quaternion.Inverse(localRotation) * (p - localPosition));
		}
		public Vector3 TransformVector(Vector3 vector) {
			Vector3 v = localRotation * Vector3.Scale(localScale, vector);
			return parentValue == null ? v : parentValue.TransformVector(v);
		}
		public Vector3 InverseTransformVector(Vector3 vector) {
			Vector3 v = parentValue == null ? vector : parentValue.InverseTransformVector(vector);
			return Unscale(Quaternion.Inverse(localRotation) * v);
		}

		Vector3 Unscale(Vector3 v) {
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
	}
}
