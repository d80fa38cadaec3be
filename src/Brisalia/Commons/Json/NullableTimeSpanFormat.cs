/*
 * Lets Json.NET store TimeSpan and TimeSpan? the same way, with invariant culture on both sides,
 * so the text reads back the same under any culture.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Brisalia.Commons.Json
{
    /// <summary>
    /// Writes a <see cref="Nullable{TimeSpan}"/> as its invariant text ("d.hh:mm:ss") or null, and reads it back.
    /// </summary>
    public class NullableTimeSpanFormat : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TimeSpan?) || objectType == typeof(TimeSpan);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            // 1 day 2 h 3 min 4 s writes "1.02:03:04"; a day count of 0 is dropped, giving
            // "02:03:04".
            writer.WriteValue(((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            // Convert.ToString also turns a number token into text, and TimeSpan.Parse then reads
            // 5 as 5 days.
            return TimeSpan.Parse(Convert.ToString(reader.Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }
    }
}
