// Stand-in of the Unity engine (Resources, TextAsset): text assets are the files under the game's
// output folder Resources/ (any extension); there are no other assets, so anything else is null.
using System;
using System.IO;

namespace UnityEngine {
	public class TextAsset : Object {
		readonly string content;
		internal TextAsset(string content) { this.content = content; }
		public string text { get { return content; } }
	}

	public static class Resources {
		public static Object Load(string path) { return Load<TextAsset>(path); }

		public static T Load<T>(string path) where T : Object {
			if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*")) {
				if (Path.GetFileNameWithoutExtension(f) != Path.GetFileName(full)) continue;
				TextAsset asset = new TextAsset(File.ReadAllText(f));
				asset.name = Path.GetFileName(full);
				return (T)(Object)asset;
			}
			return null;
		}
	}
}
