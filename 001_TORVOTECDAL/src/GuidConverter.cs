/*
 * Reads GUIDs from JSON strings, accepting the 32-digit form without hyphens as well as any form
 * Guid.Parse takes, and always writes the hyphenated D form.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TORVOTEC.DAL
{
    public class GuidConverter : JsonConverter<System.Guid>
    {
        public override Guid Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var strVal = reader.GetString();
            if(strVal is not null)
            {
                if (strVal.Length == 32)
                    strVal = Guid.ParseExact(strVal, "N").ToString();

                return Guid.Parse(strVal);
            }
            // A JSON null string reads as Guid.Empty instead of failing.
            return Guid.Empty;
        }

        public override void Write(System.Text.Json.Utf8JsonWriter writer, Guid value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString("D"));
        }
    }
}
