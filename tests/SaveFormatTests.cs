/*
 * Checks that the dictionary converter stores a map as a JSON array of Key/Value objects, with
 * Point keys written as "(x, y, z)". It must read them back with Value first, into an IDictionary,
 * and from "null".
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Xunit;

public class SaveFormatTests
{
    [Fact]
    public void TheDictionaryConverterWritesKeyValuePairsAndReadsThemBackInEitherOrder()
    {
        var settings = new JsonSerializerSettings();
        settings.Converters.Add(new DictionaryJsonConverter());
        settings.Converters.Add(new PointToStringConverter());
        // The null value must survive as "Value":null and come back as null.
        var map = new Dictionary<Point, string> { { new Point(1, -2, 3), "a" }, { new Point(0, 0, 0), null } };
        var json = JsonConvert.SerializeObject(map, settings);
        Assert.Equal("[{\"Key\":\"(1, -2, 3)\",\"Value\":\"a\"},{\"Key\":\"(0, 0, 0)\",\"Value\":null}]", json);
        Assert.Equal(map, JsonConvert.DeserializeObject<Dictionary<Point, string>>(json, settings));
        var read = JsonConvert.DeserializeObject<IDictionary<Point, int>>("[{\"Value\":4,\"Key\":\"(4, 5, 6)\"}]", settings);
        Assert.Equal(4, read[new Point(4, 5, 6)]);
        Assert.Null(JsonConvert.DeserializeObject<Dictionary<Point, string>>("null", settings));
    }
}
