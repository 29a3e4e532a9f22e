/*
 * Generic JSON serialize and deserialize through Json.NET's JsonConvert with default settings.
 */
using Newtonsoft.Json;

public static class JSONHelper {
	public static string SerializeJSON<T> (T data) {
		return JsonConvert.SerializeObject (data);
	}

	public static T DeSerializeJSON<T> (string json) {
		return JsonConvert.DeserializeObject<T> (json);
	}
}
