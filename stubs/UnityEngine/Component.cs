// Stand-in of the Unity engine (Component, Behaviour): the component's GameObject and the
// GetComponent shortcuts; Behaviour.enabled calling OnEnable/OnDisable.
namespace UnityEngine {
	public class Component : Object {
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		internal override string GetName() { return owner != null ? owner.name : base.GetName(); }
		internal override void SetName(string value) {
			if (owner != null) owner.name = value;
			else base.SetName(value);
		}

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component {
		internal bool enabledValue = true;

		public bool enabled {
			get { return enabledValue; }
			set {
				if (enabledValue == value) return;
				enabledValue = value;
				if (this is MonoBehaviour mb && mb.awoken && !destroyed && owner.activeInHierarchy)
					Engine.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}
		internal bool activeAndEnabled { get { return enabledValue && !destroyed && owner.activeInHierarchy; } }
	}
}
