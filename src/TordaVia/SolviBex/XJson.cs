/*
 * Turns JSON text into plain collections by walking JsonDocument's tree recursively, and turns
 * objects back into text with JsonSerializer.
 */
using System.Collections;
using System.Text.Json;

namespace TordaVia.SolviBex {
	/// <summary>
	/// JSON objects as Hashtable, arrays as ArrayList, strings, numbers as double, bool and null.
	/// </summary>
	public static class XJson {
		public static object jsonDecode(string json) {
			using(JsonDocument doc = JsonDocument.Parse(json)) {
				return xDecode(doc.RootElement);
			}
		}

		private static object xDecode(JsonElement e) {
			if(e.ValueKind == JsonValueKind.Object) {
				Hashtable table = new Hashtable();
				// A repeated property name keeps its last value, since each one overwrites the
				// table entry.
				foreach(JsonProperty p in e.EnumerateObject()) table[p.Name] = xDecode(p.Value);
				return table;
			}
			if(e.ValueKind == JsonValueKind.Array) {
				ArrayList list = new ArrayList();
				foreach(JsonElement item in e.EnumerateArray()) list.Add(xDecode(item));
				return list;
			}
			if(e.ValueKind == JsonValueKind.String) return e.GetString();
			// Every number becomes a double, so 1 reads as 1.0 and a very large integer may lose
			// digits.
			if(e.ValueKind == JsonValueKind.Number) return e.GetDouble();
			if(e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) return e.GetBoolean();
			// JSON null gives null.
			return null;
		}

		public static string jsonEncode(object json) {
			return JsonSerializer.Serialize(json);
		}
	}
}
