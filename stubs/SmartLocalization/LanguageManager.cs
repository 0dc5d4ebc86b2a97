// Stand-in (small working replacement) of SmartLocalization's LanguageManager: the text of each
// localization key in the current language. A language's file ships in the game's Resources as the
// text asset "Language.<code>" (src/Resources/Language.en.txt): "Key=Text" lines, the text taken
// as written; a "[Category]" line makes the keys below it "Category.Key"; '#' starts a comment
// line. English is the default language; a language with no file keeps the current one.
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization {
	public class LanguageManager {
		private static LanguageManager _instance;

		private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

		public static LanguageManager Instance {
			get {
				if (_instance == null) {
					_instance = new LanguageManager();
					_instance.ChangeLanguage("en");
				}
				return _instance;
			}
		}

		public void ChangeLanguage(string languageName) {
			TextAsset file = Resources.Load<TextAsset>("Language." + languageName);
			if (file == null) {
				Debug.LogWarning("No language file for \"" + languageName + "\"; the language stays as it was");
				return;
			}
			texts.Clear();
			string category = string.Empty;
			foreach (string raw in file.text.Split('\n')) {
				string line = raw.TrimEnd('\r');
				if (line.Length == 0 || line[0] == '#') continue;
				if (line[0] == '[' && line[line.Length - 1] == ']') {
					category = line.Substring(1, line.Length - 2) + ".";
					continue;
				}
				int eq = line.IndexOf('=');
				if (eq > 0) texts[category + line.Substring(0, eq)] = line.Substring(eq + 1);
			}
		}

		/// <summary>Null for a key the current language does not have.</summary>
		public string GetTextValue(string key) {
			string text;
			return texts.TryGetValue(key, out text) ? text : null;
		}
	}
}
