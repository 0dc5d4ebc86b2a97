// Stand-in of NGUI's EventDelegate: a small working replacement written from the game's callers.
// A delegate is either a Callback or a target MonoBehaviour with a method name (how NGUI scenes
// serialize handlers), found by reflection and called with its parameters' values.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[System.Serializable]
public class EventDelegate {
	public delegate void Callback();

	[System.Serializable]
	public class Parameter {
		public object value;

		public Parameter() { }

		public Parameter(object val) {
			value = val;
		}
	}

	MonoBehaviour mTarget;
	string mMethodName;
	Callback mCallback;
	MethodInfo mMethod;
	Parameter[] mParameters;

	public EventDelegate() { }

	public EventDelegate(Callback call) {
		Set(call);
	}

	public EventDelegate(MonoBehaviour target, string methodName) {
		Set(target, methodName);
	}

	public MonoBehaviour target {
		get { return mTarget; }
	}

	public string methodName {
		get { return mMethodName; }
	}

	/// <summary>
	/// One parameter per argument of the target's method; the values are passed on Execute.
	/// </summary>
	public Parameter[] parameters {
		get {
			if (mParameters == null) {
				MethodInfo method = FindMethod();
				int count = method != null ? method.GetParameters().Length : 0;
				mParameters = new Parameter[count];
				for (int i = 0; i < count; i++) mParameters[i] = new Parameter();
			}
			return mParameters;
		}
	}

	void Set(Callback call) {
		Clear();
		if (call == null) return;
		mCallback = call;
		// A callback on a component also names its target and method, as a serialized one would.
		mTarget = call.Target as MonoBehaviour;
		mMethodName = call.Method.Name;
	}

	public void Set(MonoBehaviour target, string methodName) {
		Clear();
		mTarget = target;
		mMethodName = methodName;
	}

	public void Clear() {
		mTarget = null;
		mMethodName = null;
		mCallback = null;
		mMethod = null;
		mParameters = null;
	}

	MethodInfo FindMethod() {
		if (mMethod != null) return mMethod;
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return null;
		for (System.Type type = mTarget.GetType(); type != null && mMethod == null; type = type.BaseType) {
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (m.Name == mMethodName) {
					mMethod = m;
					break;
				}
			}
		}
		return mMethod;
	}

	/// <summary>
	/// Calls the delegate; false when there is nothing to call.
	/// </summary>
	public bool Execute() {
		if (mCallback != null) {
			mCallback();
			return true;
		}
		MethodInfo method = FindMethod();
		if (method == null) return false;
		Parameter[] pars = parameters;
		object[] args = new object[pars.Length];
		for (int i = 0; i < pars.Length; i++) args[i] = pars[i] != null ? pars[i].value : null;
		try {
			method.Invoke(mTarget, args);
		}
		catch (TargetInvocationException e) {
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}

	/// <summary>
	/// Executes every delegate of the list in order. A delegate may change the list while it runs.
	/// </summary>
	public static void Execute(List<EventDelegate> list) {
		if (list == null) return;
		for (int i = 0; i < list.Count; ) {
			EventDelegate del = list[i];
			if (del == null) {
				i++;
				continue;
			}
			del.Execute();
			if (i >= list.Count) break;
			if (list[i] != del) continue;
			i++;
		}
	}

	public static void Add(List<EventDelegate> list, EventDelegate del) {
		if (list == null || del == null || list.Contains(del)) return;
		list.Add(del);
	}

	public static void Set(List<EventDelegate> list, EventDelegate del) {
		if (list == null) return;
		list.Clear();
		Add(list, del);
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate del) {
		return list != null && list.Remove(del);
	}
}
