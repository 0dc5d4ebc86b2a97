// Stand-in of the Unity engine (Application, Debug, Time, Screen, Input and their enums): the run's
// settings come from EngineHost.Configure; Debug prints to standard output and error; the clocks
// advance by the frames EngineHost runs; no input arrives here.
using System;

namespace UnityEngine {
	public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English }   // the one language whose file ships (src/Resources/Language.en.txt)

	public static class Application {
		internal static string persistentDataPathValue = ".";
		internal static string versionValue = "";
		public static string persistentDataPath { get { return persistentDataPathValue; } }
		public static string version { get { return versionValue; } }
		public static string identifier { get { return "com.game.client"; } }
		public static string productName { get { return "Game"; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }   // the game names itself Android ("A") to its server
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() {
			if (EngineHost.quitRequestedValue) return;
			EngineHost.quitRequestedValue = true;
			Engine.SendToAll("OnApplicationQuit");
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}

	public static class Time {
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		internal static void Advance(float seconds) {
			unscaledDeltaTime = seconds;
			deltaTime = seconds * timeScale;
			unscaledTime += seconds;
			time += deltaTime;
			frameCount++;
		}
		internal static void Reset() {
			deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}

	public static class Screen {
		public static int width { get { return 720; } }
		internal const int height = 1280;
	}

	public enum KeyCode { Escape }
	public enum TouchPhase { Began, Stationary, Ended }

	public struct Touch {
		public Vector2 position { get; }
		public Vector2 deltaPosition { get; }
		public TouchPhase phase { get; }
	}

	// no device here: a key is down only in the frame after EngineHost.PressKey
	public static class Input {
		internal static KeyCode? pressed, down;
		public static bool anyKeyDown { get { return down != null; } }
		public static int touchCount { get { return 0; } }
		public static bool GetKeyDown(KeyCode key) { return down == key; }
		public static Touch GetTouch(int index) { throw new ArgumentException("There are no touches here (touchCount is 0)."); }
	}
}
