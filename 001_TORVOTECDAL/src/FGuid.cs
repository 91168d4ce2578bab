/*
 * Wraps a Guid so that the nested converter carries it in JSON as 32 hex digits without hyphens.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TORVOTEC.DAL;

[JsonConverter(typeof(FGuid.FGuidConverter))]
public class FGuid
{
    public FGuid(Guid guid)
    {
        InternalGuid = guid;
    }

    private Guid InternalGuid { get; set; }

    public override string ToString()
    {
        return InternalGuid.ToString("N");
    }

    private class FGuidConverter :
       JsonConverter<FGuid>
    {
        public override void Write(
            Utf8JsonWriter writer,
            FGuid value,
            JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString());
        }

        public override FGuid Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // The Guid string constructor also accepts hyphenated forms. A null token becomes an
            // empty string, which it rejects with a FormatException.
            return new FGuid(new Guid(reader.GetString() ?? string.Empty));
        }
    }
}
