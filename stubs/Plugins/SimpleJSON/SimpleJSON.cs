// Stand-in for the SimpleJSON plugin (JSON.Parse and JSONNode reading), written over System.Text.Json.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>A parsed JSON value. Indexing a missing key (or a non-object) gives an empty node, never null, as in SimpleJSON.</summary>
    public class JSONNode
    {
        private readonly JsonElement _element;
        private readonly bool _exists;

        internal JSONNode(JsonElement element)
        {
            _element = element.Clone();
            _exists = true;
        }

        private JSONNode()
        {
        }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement child;
                if (_exists && _element.ValueKind == JsonValueKind.Object && aKey != null && _element.TryGetProperty(aKey, out child))
                    return new JSONNode(child);
                // A missing key gives a node that never compares equal to null here, while in
                // SimpleJSON the missing node compares equal to null.
                return new JSONNode();
            }
        }

        /// <summary>A string's text, a number's or literal's JSON text; "" for an object, an array or a missing node.</summary>
        public string Value
        {
            get
            {
                if (!_exists) return string.Empty;
                switch (_element.ValueKind)
                {
                    case JsonValueKind.String:
                        return _element.GetString();
                    case JsonValueKind.Number:
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                    case JsonValueKind.Null:
                        return _element.GetRawText();
                    default:
                        return string.Empty;
                }
            }
        }

        public int AsInt
        {
            get
            {
                int v;
                return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
        }

        public float AsFloat
        {
            get
            {
                float v;
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
            }
        }
    }

    public static class JSON
    {
        /// <summary>Parses a JSON text; a malformed one throws.</summary>
        public static JSONNode Parse(string aJSON)
        {
            using (var document = JsonDocument.Parse(aJSON ?? string.Empty))
                return new JSONNode(document.RootElement);
        }
    }
}
