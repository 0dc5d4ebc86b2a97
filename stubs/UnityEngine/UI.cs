// Stand-in of the Unity engine (UnityEngine.UI): the game names the namespace (Money.cs) but uses
// none of its types; this internal marker only makes the namespace exist.
namespace UnityEngine.UI {
	internal static class Namespace { }
}
