// Stand-in for the Util helper of the Facebook SDK samples: reads the friends list of a /me graph answer.
using System.Collections.Generic;
using System.Text.Json;

public class Util {
	// friends.data of the answer as a list of Dictionary<string, object> (nested objects and lists alike).
	public static List<object> DeserializeJSONFriends(string response) {
		using (JsonDocument doc = JsonDocument.Parse(response)) {
			JsonElement friends, data;
			if (doc.RootElement.TryGetProperty("friends", out friends) && friends.TryGetProperty("data", out data)) {
				return (List<object>)ToObject(data);
			}
		}
		return new List<object>();
	}

	private static object ToObject(JsonElement e) {
		switch (e.ValueKind) {
		case JsonValueKind.Object:
			Dictionary<string, object> d = new Dictionary<string, object>();
			foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = ToObject(p.Value);
			return d;
		case JsonValueKind.Array:
			List<object> l = new List<object>();
			foreach (JsonElement c in e.EnumerateArray()) l.Add(ToObject(c));
			return l;
		case JsonValueKind.String: return e.GetString();
		case JsonValueKind.Number: return e.GetDouble();
		case JsonValueKind.True: return true;
		case JsonValueKind.False: return false;
		default: return null;
		}
	}
}
