using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

namespace LocalizationEditor
{
	/// <summary>
	/// Texts by key from the localisation data (Resources/Localization.json: language, then key), in
	/// the device's language where the data has it, else in English.
	/// </summary>
	public static class LEManager
	{
		private static Dictionary<string, string> _texts;

		public static void Initialize()
		{
			var culture = LECultureFactory.Get(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
			var data = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(Resources.Load<TextAsset>("Localization").text);
			if (culture == null || !data.TryGetValue(culture.TwoLetterISOLanguageName, out _texts))
			{
				_texts = data["en"];
			}
		}

		/// <summary>
		/// The key itself where the data has no text for it.
		/// </summary>
		public static string GetLocString(string key)
		{
			if (_texts == null)
			{
				Initialize();
			}
			string text;
			return key != null && _texts.TryGetValue(key, out text) ? text : key;
		}
	}
}
