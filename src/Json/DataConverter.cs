/*
 * A Newtonsoft.Json converter that turns Data into a two-property object and back.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Utility.DataStruct;

namespace Utility.Json
{
    /// <summary>
    /// Writes Data as {"type": code, "value": text} and reads it back with Data.Parse. Numbers are
    /// written in the invariant culture.
    /// </summary>
    public class DataConverter : JsonConverter<Data>
    {
        public override void WriteJson(JsonWriter writer, Data value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("type");
            writer.WriteValue((byte)value.DataType);
            writer.WritePropertyName("value");
            // A null Data writes a JSON null. A number goes through AsDouble with R, so an int 3
            // writes as "3" and a float keeps its round-trip digits. Any other type writes its
            // ToString.
            if (value.IsNull) writer.WriteNull();
            else writer.WriteValue(value.IsNumber ? value.AsDouble().ToString("R", CultureInfo.InvariantCulture) : value.ToString());
            writer.WriteEndObject();
        }

        public override Data ReadJson(JsonReader reader, Type objectType, Data existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // A JSON null token reads as Data.Null. Otherwise the type code becomes Data.Types,
            // and Data.Parse reads the text, which is null when the value is null.
            if (reader.TokenType == JsonToken.Null) return Data.Null;
            var obj = JObject.Load(reader);
            return Data.Parse(obj["type"].ToObject<Data.Types>(), (string)obj["value"]);
        }
    }
}
