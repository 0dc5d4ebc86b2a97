// Stand-in of the Unity engine (the player loop): EngineHost is the one entry Unity itself does not
// have; the player and the tests drive frames through it. Engine holds every live object, calls the
// message methods by name as Unity does, resumes coroutines and destroys at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class EngineHost {
		// sets Application.persistentDataPath (created if missing, as Unity's always exists) and
		// Application.version, (re)loads PlayerPrefs from <dataPath>/PlayerPrefs
		public static void Configure(string dataPath, string version) {
			Directory.CreateDirectory(dataPath);
			Application.persistentDataPathValue = dataPath;
			Application.versionValue = version;
			PlayerPrefs.Load();
		}

		// one frame of that much (unscaled) time; Time.deltaTime is it times Time.timeScale
		public static void Step(float seconds = 1f / 30f) { Engine.Frame(seconds); }

		// the key is down in the next frame
		public static void PressKey(KeyCode key) { Input.pressed = key; }

		public static void Run(float seconds, float frame = 1f / 30f) {
			float end = Time.unscaledTime + seconds - frame * 0.001f;
			while (Time.unscaledTime < end) {
				WWW.WaitForAny(frame);
				Engine.Frame(frame);
			}
		}

		// (both wait, a frame's time at most, while an HTTP request is pending, so that game time does
		// not outrun a real request)
		public static bool RunUntil(Func<bool> done, float maxSeconds = 60f, float frame = 1f / 30f) {
			Stopwatch real = Stopwatch.StartNew();
			float end = Time.unscaledTime + maxSeconds;
			while (!done()) {
				if (Time.unscaledTime >= end || real.Elapsed.TotalSeconds >= maxSeconds) return false;
				WWW.WaitForAny(frame);
				Engine.Frame(frame);
			}
			return true;
		}

		// destroys every object (DontDestroyOnLoad ones too) at once; an empty "Main" scene; time 0
		public static void Reset() {
			foreach (GameObject go in Engine.objects.ToArray())
				if (go.transform.parentValue == null) Engine.DestroyNow(go);
			Engine.objects.Clear();
			Engine.behaviours.Clear();
			Engine.coroutines.Clear();
			Engine.toDestroy.Clear();
			WWW.pending.Clear();
			Rigidbody2D.bodies.Clear();
			SceneManager.Reset();
			Time.Reset();
			quitRequestedValue = false;
		}

		internal static bool quitRequestedValue;
		public static bool quitRequested { get { return quitRequestedValue; } }
	}

	internal static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();

		internal static void Frame(float seconds) {
			Time.Advance(seconds);
			Input.down = Input.pressed;
			Input.pressed = null;
			WWW.Observe();
			// Physics moves once per frame by the scaled frame time, and no FixedUpdate message is
			// ever sent. Unity instead steps physics and FixedUpdate in slices of
			// Time.fixedDeltaTime, zero or more times per frame.
			Rigidbody2D.StepAll(Time.deltaTime);
			MonoBehaviour[] list = behaviours.ToArray();
			foreach (MonoBehaviour mb in list)
				if (!mb.started && mb.activeAndEnabled) {
					mb.started = true;
					Send(mb, "Start");
				}
			foreach (MonoBehaviour mb in list)
				if (mb.started && mb.activeAndEnabled) Send(mb, "Update");
			ResumeCoroutines(false);
			foreach (MonoBehaviour mb in list)
				if (mb.started && mb.activeAndEnabled) Send(mb, "LateUpdate");
			ResumeCoroutines(true);
			DestroyMarked();
			SceneManager.FinishLoad();
		}

		// ---- messages ----
		static MethodInfo FindMessage(Type type, string message, int argc) {
			MethodInfo found;
			if (messages.TryGetValue((type, message, argc), out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == message && !m.IsGenericMethod && m.GetParameters().Length == argc) { found = m; break; }
			messages[(type, message, argc)] = found;
			return found;
		}

		internal static void Send(MonoBehaviour mb, string message, params object[] args) {
			MethodInfo m = FindMessage(mb.GetType(), message, args.Length);
			if (m == null) return;
			object result;
			try {
				result = m.Invoke(mb, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
				return;
			}
			// Here, any message that returns an IEnumerator runs as a coroutine. Unity does this
			// only for messages such as Start, and logs an error for an Update or Awake written as
			// a coroutine.
			if (result is IEnumerator routine) mb.StartCoroutine(routine);
		}

		internal static void SendToAll(string message, params object[] args) {
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.activeAndEnabled) Send(mb, message, args);
		}

		// a component added or instantiated on an active object: Awake, then OnEnable
		internal static void Wake(MonoBehaviour mb) {
			if (!mb.awoken) {
				mb.awoken = true;
				behaviours.Add(mb);
				Send(mb, "Awake");
			}
			if (mb.enabledValue && !mb.destroyed && mb.owner.activeInHierarchy) Send(mb, "OnEnable");
		}

		// the object became active in the hierarchy (it and its children that are active themselves)
		internal static void Activate(GameObject go) {
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) Wake(mb);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelfValue && !child.destroyed) Activate(child.gameObject);
		}

		internal static void Deactivate(GameObject go) {
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) {
					if (mb.enabledValue && mb.awoken) Send(mb, "OnDisable");
					StopCoroutines(mb, null, null);
				}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelfValue) Deactivate(child.gameObject);
		}

		// ---- objects ----
		internal static IEnumerable<Object> FindActive(Type type) {
			foreach (GameObject go in objects.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void MarkDestroy(Object obj) {
			if (!toDestroy.Contains(obj)) toDestroy.Add(obj);
		}

		static void DestroyMarked() {
			while (toDestroy.Count > 0) {
				Object[] list = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				bool active = go.activeInHierarchy;
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c, active);
				go.transform.SetParentSilently(null, false);
				go.destroyed = true;
				objects.Remove(go);
			} else if (obj is Component c) {
				// A Transform is skipped here without a word. Unity also refuses to destroy a
				// Transform on its own, but logs an error; it goes only with its GameObject.
				if (c is Transform) return;
				DestroyComponent(c, c.owner.activeInHierarchy);
				c.owner.components.Remove(c);
			} else obj.destroyed = true;
		}

		static void DestroyComponent(Component c, bool active) {
			if (c.destroyed) return;
			if (c is MonoBehaviour mb) {
				StopCoroutines(mb, null, null);
				if (active && mb.enabledValue && mb.awoken) Send(mb, "OnDisable");
				if (mb.awoken) Send(mb, "OnDestroy");
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Coroutine co = new Coroutine(owner, routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine which) {
			foreach (Coroutine co in coroutines)
				if (ReferenceEquals(co.owner, owner) && (routine == null || co.routine == routine) && (which == null || co == which)) co.done = true;
		}

		// runs the routine until it yields something to wait for, or ends
		static void Advance(Coroutine co) {
			while (!co.done) {
				IEnumerator top = co.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					co.done = true;
					break;
				}
				if (co.done) break;
				if (!more) {
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) {
					co.stack.Push(nested);
					continue;
				}
				co.wait = y;
				co.waitFrame = Time.frameCount;
				if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
				return;
			}
			coroutines.Remove(co);
		}

		static bool Ready(Coroutine co, bool endOfFrame) {
			object y = co.wait;
			if (y is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (y is Coroutine other) return other.done;
			if (y is AsyncOperation op) return op.done;
			if (Time.frameCount <= co.waitFrame) return false;
			if (y is WaitForSeconds) return Time.time >= co.waitUntil;
			// WaitForFixedUpdate and any other value that is not handled above resume on the first
			// pass of a later frame, because this loop has no fixed step. Unity resumes
			// WaitForFixedUpdate after its next physics step.
			return true;
		}

		static void ResumeCoroutines(bool endOfFrame) {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done) {
					coroutines.Remove(co);
					continue;
				}
				if (co.owner.destroyed || !co.owner.owner.activeInHierarchy) {
					co.done = true;
					coroutines.Remove(co);
					continue;
				}
				if (Ready(co, endOfFrame)) Advance(co);
			}
		}
	}
}
