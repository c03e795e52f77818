// Stand-in for the SimpleJSON library: JSON.Parse and JSONNode, parsed by System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return new JSONNode(JsonDocument.Parse(aJSON).RootElement);
        }
    }

    /// <summary>
    /// A missing key gives a node whose Value is empty; a string's Value is its text, any other
    /// value's Value its JSON text.
    /// </summary>
    public class JSONNode
    {
        private readonly JsonElement m_Element;

        public JSONNode(JsonElement element)
        {
            m_Element = element;
        }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement child;
                if (m_Element.ValueKind == JsonValueKind.Object && m_Element.TryGetProperty(aKey, out child))
                    return new JSONNode(child);
                return new JSONNode(default(JsonElement));
            }
        }

        public string Value
        {
            get
            {
                switch (m_Element.ValueKind)
                {
                    case JsonValueKind.String: return m_Element.GetString();
                    case JsonValueKind.Undefined:
                    case JsonValueKind.Null: return "";
                    default: return m_Element.GetRawText();
                }
            }
        }
    }
}
