// Stand-in for the ELVONO chat SDK's UI registry (ELVONO.UI.Core.Registry; SDK not available here): only the
// SDK's own UI texts, in English; an unknown key reads as itself.
using System.Collections.Generic;

namespace ELVONO.UI.Core {
	public static class Registry {
		public static readonly UILocalization localization = new UILocalization();
	}

	public class UILocalization {
		private readonly Dictionary<string, string> texts = new Dictionary<string, string> {
			{ "Translation_Translate", "Translate" },
			{ "Translation_Translating", "Translating..." },
		};

		public string GetText(string key) {
			string text;
			return key != null && texts.TryGetValue(key, out text) ? text : key;
		}
	}
}
