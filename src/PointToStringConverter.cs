using System;
using Newtonsoft.Json;

/// <summary>
/// Writes a Point as one string, e.g. "(1, -2, 3)", so it can also be a dictionary key.
/// </summary>
public class PointToStringConverter : JsonConverter<Point>
{
    public override void WriteJson(JsonWriter writer, Point value, JsonSerializer serializer)
    {
        writer.WriteValue(value.ToString());
    }

    public override Point ReadJson(JsonReader reader, Type objectType, Point existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var parts = ((string)reader.Value).Trim('(', ')').Split(',');
        return new Point(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
    }
}
