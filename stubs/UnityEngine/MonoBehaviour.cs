// Stand-in of the Unity engine (MonoBehaviour): the script base class; its message methods
// (Awake, Start, Update...) are found by name and called by the frame loop (EngineHost.cs);
// coroutines (Coroutines.cs).
using System.Collections;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) return null;
			if (destroyed || !owner.activeInHierarchy) {
				Debug.LogError("No coroutine started on '" + name + "': its game object is inactive or destroyed");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, routine, null); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, null, routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, null, null); }
	}
}
