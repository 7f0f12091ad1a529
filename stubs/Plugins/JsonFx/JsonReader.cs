// Stand-in for JsonFx's JsonFx.Json.JsonReader: not JsonFx; hands on to Newtonsoft.Json, filling public fields and properties by the names the JSON gives (case-insensitive), ignoring unknown names, enums from their names.
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		static readonly JsonSerializerSettings Settings = new JsonSerializerSettings {
			MissingMemberHandling = MissingMemberHandling.Ignore,
			DateParseHandling = DateParseHandling.None,
		};

		public static T Deserialize<T>(string value) => JsonConvert.DeserializeObject<T>(value, Settings);
	}
}
