/*
 * Chooses the SmartLocalization language from the device's system language and looks up texts
 * under a fixed key prefix. Init must run before GetText, because Init assigns the language
 * manager that GetText uses.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;

public class LocalizationManager : MonoBehaviour {
	private LanguageManager langMgr;
	public string selectedLanguage = string.Empty;

	private static Dictionary<string, int> lv;

	public static LocalizationManager instance {
		get {
			return GAMEManager.instance.locMgr;
		}
	}

	public void Init()
	{
		langMgr = LanguageManager.Instance;
		selectedLanguage = GetLanguageCode( Application.systemLanguage.ToString());
		langMgr.ChangeLanguage( selectedLanguage);
	}

	public string GetText( string textKey) {
		// For example, GetText("Title") looks up "LordOfTheCoin.Title".
		return langMgr.GetTextValue( "LordOfTheCoin." + textKey);
	}

	private string GetLanguageCode( string systemLanguage) {
		string code = string.Empty;
		// Any system language not listed here, such as ChineseSimplified, falls back to "en".
		switch ( systemLanguage) {
		case "English":
			code = "en"; break;
		case "Korean":
			code = "ko"; break;
		case "Chinese":
			code = "cn"; break;
		case "Japanese":
			code = "jp"; break;
		case "French":
			code = "fr"; break;
		case "Spanish":
			code = "es"; break;
		case "Arabic":
			code = "ar"; break;
		case "German":
			code = "de"; break;
		case "Russian":
			code = "ru"; break;
		default:
			code = "en"; break;
		}
		return code;
	} //func end
}
