// Stand-in (small working replacement) of SmartLocalization's LanguageManager: the text of each
// localization key in the current language. A language's file ships in the game's Resources as the
// text asset "Language.<code>" (src/Resources/Language.en.txt): "Key=Text" lines, the text taken
// as written; '#' starts a comment line. A key asked for as "Category.Key" is found by the part
// after its category (the first dot), as the file's keys stand without it. English is the
// default language; a language with no file keeps the current one.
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
			foreach (string raw in file.text.Split('\n')) {
				string line = raw.TrimEnd('\r');
				if (line.Length == 0 || line[0] == '#') continue;
				int eq = line.IndexOf('=');
				if (eq > 0) texts[line.Substring(0, eq)] = line.Substring(eq + 1);
			}
		}

		/// <summary>Null for a key the current language does not have.</summary>
		public string GetTextValue(string key) {
			string text;
			return texts.TryGetValue(key.Substring(key.IndexOf('.') + 1), out text) ? text : null;
		}
	}
}
