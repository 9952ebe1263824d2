// Stand-in for SimpleJSON's JSONNode: read-only access to parsed JSON (System.Text.Json underneath).
// A key or index that is not there gives an empty node, which converts to a null string.
using System.Text.Json;

namespace SimpleJSON {
	/// <summary>
	/// Parse clones the root, so nodes outlive the parsed document. A wrong kind or an out-of-range
	/// index gives a missing node, and Count gives items for an array, properties for an object and
	/// 0 otherwise.
	/// </summary>
	public class JSONNode {
		private readonly JsonElement m_Element;
		private readonly bool m_Exists;

		private JSONNode(JsonElement element, bool exists) {
			m_Element = element;
			m_Exists = exists;
		}

		public static JSONNode Parse(string aJSON) {
			using (JsonDocument doc = JsonDocument.Parse(aJSON)) {
				return new JSONNode(doc.RootElement.Clone(), true);
			}
		}

		private JsonValueKind Kind { get { return m_Exists ? m_Element.ValueKind : JsonValueKind.Undefined; } }

		public JSONNode this[string aKey] {
			get {
				JsonElement child;
				if (Kind == JsonValueKind.Object && m_Element.TryGetProperty(aKey, out child)) return new JSONNode(child, true);
				return new JSONNode(default(JsonElement), false);
			}
		}

		public JSONNode this[int aIndex] {
			get {
				if (Kind == JsonValueKind.Array && aIndex >= 0 && aIndex < m_Element.GetArrayLength()) return new JSONNode(m_Element[aIndex], true);
				return new JSONNode(default(JsonElement), false);
			}
		}

		public int Count {
			get {
				if (Kind == JsonValueKind.Array) return m_Element.GetArrayLength();
				int n = 0;
				if (Kind == JsonValueKind.Object) foreach (JsonProperty p in m_Element.EnumerateObject()) n++;
				return n;
			}
		}

		// Text of a string, number or true/false; "" for anything else.
		public string Value {
			get {
				switch (Kind) {
				case JsonValueKind.String: return m_Element.GetString();
				case JsonValueKind.Number: case JsonValueKind.True: case JsonValueKind.False: return m_Element.GetRawText();
				default: return "";
				}
			}
		}

		public int AsInt {
			get {
				double v;
				return double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? (int)v : 0;
			}
		}

		public static implicit operator string(JSONNode d) {
			if (d == null || d.Kind == JsonValueKind.Undefined || d.Kind == JsonValueKind.Null) return null;
			return d.Value;
		}
	}
}
