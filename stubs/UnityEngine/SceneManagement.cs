// Stand-in of the Unity engine (UnityEngine.SceneManagement): there are no scene assets, so loading a
// scene destroys the objects of the loaded one (except DontDestroyOnLoad ones) at the end of the
// frame and makes the new scene active; the new scene holds what code creates.
namespace UnityEngine.SceneManagement {
	public struct Scene {
		readonly string sceneName;
		internal Scene(string name) { sceneName = name; }
		public string name { get { return sceneName; } }
	}

	public static class SceneManager {
		static Scene active = new Scene("Main");
		static string loading;
		static AsyncOperation operation;

		public static Scene GetActiveScene() { return active; }

		public static void LoadScene(string sceneName) {
			loading = sceneName;
			operation = null;
		}

		public static AsyncOperation LoadSceneAsync(string sceneName) {
			loading = sceneName;
			operation = new AsyncOperation();
			return operation;
		}

		// end of the frame in which a load was asked for
		internal static void FinishLoad() {
			if (loading == null) return;
			active = new Scene(loading);
			AsyncOperation op = operation;
			loading = null;
			operation = null;
			foreach (GameObject go in Engine.objects.ToArray())
				if (go.transform.parentValue == null && !go.keep) Engine.DestroyNow(go);
			if (op != null) op.done = true;
		}

		internal static void Reset() {
			active = new Scene("Main");
			loading = null;
			operation = null;
		}
	}
}
