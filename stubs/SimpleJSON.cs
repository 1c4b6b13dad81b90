// Stand-in for the SimpleJSON library: Parse, [int], [string] and AsInt over System.Text.Json.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		readonly JsonElement element;
		internal JSONNode(JsonElement element) { this.element = element; }

		public JSONNode this[int index] { get { return new JSONNode(element[index]); } }
		/// <summary>
		/// A missing key throws KeyNotFoundException here; SimpleJSON returns a placeholder node
		/// that equals null.
		/// </summary>
		public JSONNode this[string key] { get { return new JSONNode(element.GetProperty(key)); } }

		public int AsInt
		{
			get
			{
				string text = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
				int value;
				return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
			}
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string text) { return new JSONNode(JsonDocument.Parse(text).RootElement); }
	}
}
