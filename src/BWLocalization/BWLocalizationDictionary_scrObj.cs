/*
 * Declares a menu-creatable asset that holds a list of entries, each pairing a Unity system
 * language with a string-to-string dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BWLocalization {
	[CreateAssetMenu(fileName = "NewBWLocalization", menuName = "GameSetup/BWLocalization", order = 14)]
	public class BWLocalizationDictionary_scrObj : ScriptableObject {
		public List<BWLanguage_smodel> languagesDictionary;
	}
	[System.Serializable]
	public class BWLanguage_smodel {
		public SystemLanguage language;
		public Dictionary<string, string> languageDictionary;
	}

}
