// Stand-in for the I2 Localization plug-in: terms are looked up in src/Resources/Terms.json, a plain
// term -> English text table.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		static Dictionary<string, string> terms;

		static Dictionary<string, string> Terms
		{
			get { return terms ??= Resources.Load<Dictionary<string, string>>("Terms") ?? new Dictionary<string, string>(); }
		}

		public static string Get(string term)
		{
			return Terms.TryGetValue(term, out string text) ? text : string.Empty;
		}

		public static string GetOrTerm(string term, string fallback = null, bool fixForRTL = true)
		{
			string text = Get(term);
			if (text != string.Empty) return text;
			return fallback ?? term;
		}
	}
}
