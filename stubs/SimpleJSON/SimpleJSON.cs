// Stand-in for the SimpleJSON library: only the members the game calls, handing on to System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        internal JsonElement element;

        internal JSONNode(JsonElement element)
        {
            this.element = element;
        }

        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument document = JsonDocument.Parse(aJSON))
            {
                return Wrap(document.RootElement.Clone());
            }
        }

        internal static JSONNode Wrap(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object: return new JSONClass(element);
                case JsonValueKind.Array: return new JSONArray(element);
            }
            return new JSONNode(element);
        }

        public JSONClass AsObject { get { return this as JSONClass; } }
        public JSONArray AsArray { get { return this as JSONArray; } }

        public virtual int Count { get { return 0; } }
        public virtual JSONNode this[int aIndex] { get { return null; } }
        public virtual JSONNode this[string aKey] { get { return null; } }

        /// <summary>
        /// A string's text; any other value's JSON text.
        /// </summary>
        public string Value
        {
            get { return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText(); }
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }
    }

    public class JSONClass : JSONNode
    {
        internal JSONClass(JsonElement element) : base(element)
        {
        }

        /// <summary>
        /// Null when the key is missing.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            get
            {
                JsonElement value;
                return element.TryGetProperty(aKey, out value) ? Wrap(value) : null;
            }
        }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement element) : base(element)
        {
        }

        public override int Count { get { return element.GetArrayLength(); } }

        /// <summary>
        /// An index outside the array throws here, whereas SimpleJSON gives a placeholder node that
        /// compares equal to null. Likewise, a missing key gives a real null here rather than that
        /// placeholder.
        /// </summary>
        public override JSONNode this[int aIndex] { get { return Wrap(element[aIndex]); } }
    }
}
