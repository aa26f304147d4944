// Stand-in for MiniJson (global namespace), the small JSON decoder shipped with Unity IAP samples:
// JsonDecode reads the text with System.Text.Json into Dictionary<string, object>, List<object>,
// string, long (whole numbers), double, bool and null; text that is not JSON gives null.
using System;
using System.Collections.Generic;
using System.Text.Json;

public static class MiniJson
{
	public static object JsonDecode(string json)
	{
		if (json == null)
			return null;
		try
		{
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				return Decode(document.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object Decode(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Dictionary<string, object> table = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject())
					table[property.Name] = Decode(property.Value);
				return table;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
					list.Add(Decode(item));
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				long whole;
				if (element.TryGetInt64(out whole))
					return whole;
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}
}
