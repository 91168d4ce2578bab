/*
 * Wraps a DateTime that the nested converter writes to and reads from JSON as UTC text with
 * millisecond precision and no zone suffix.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TORVOTEC.DAL;

[JsonConverter(typeof(FDateTime.FDateTimeConverter))]
public class FDateTime
{
    public FDateTime(System.DateTime dateTime)
    {
        InternalDateTime = dateTime;
    }

    public FDateTime(System.DateTimeOffset dateTimeOffset)
    {
        // The offset is converted to local time, so the stored value has Local kind.
        InternalDateTime = dateTimeOffset.ToLocalTime().DateTime;
    }

    private System.DateTime InternalDateTime { get; set; }

    public override string ToString()
    {
        // Local and Unspecified kinds are treated as local time and shifted. Utc values, such as
        // those Read produces, stay as they are.
        var utcTime = InternalDateTime.ToUniversalTime();

        // Digits below a millisecond are dropped.
        return utcTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff");
    }

    private class FDateTimeConverter :
       JsonConverter<FDateTime>
    {
        public override void Write(
            Utf8JsonWriter writer,
            FDateTime value,
            JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString());
        }

        public override FDateTime Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            // A null token becomes an empty string, which DateTime.Parse rejects with a
            // FormatException. The text is UTC, as ToString writes it.
            return new FDateTime(System.DateTime.Parse(reader.GetString() ?? string.Empty, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal));
        }
    }
}
