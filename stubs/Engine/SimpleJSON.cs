// Replacement for the SimpleJSON library, on System.Text.Json; a key or index that isn't there reads as an empty node.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON;

public static class JSON
{
    public static JSONNode Parse(string json) => new JSONNode(JsonSerializer.Deserialize<JsonElement>(json));
}

public class JSONNode(JsonElement element)
{
    public JSONNode this[string key] => new JSONNode(element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out JsonElement value) ? value : default);
    public JSONNode this[int index] => new JSONNode(index < Count ? element[index] : default);
    public int Count => element.ValueKind == JsonValueKind.Array ? element.GetArrayLength() : 0;
    public string Value => element.ValueKind == JsonValueKind.String ? element.GetString() : element.ValueKind == JsonValueKind.Number ? element.GetRawText() : "";
    public float AsFloat => float.TryParse(Value, CultureInfo.InvariantCulture, out float f) ? f : 0f;

    public static implicit operator string(JSONNode node) => node.Value;
}
