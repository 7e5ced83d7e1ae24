/*
 * Newtonsoft converter that stores dictionaries as JSON arrays of Key/Value objects, so keys of
 * any serializable type survive instead of being turned into property names. WriteJson emits the
 * array. ReadJson rebuilds a Dictionary from it and hands each entry object to
 * AddObjectToDictionary, which deserializes the key and the value with the serializer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public class DictionaryJsonConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        IDictionary dictionary = (IDictionary)value;
        // For example, a dictionary {1: "a"} is written as [{"Key":1,"Value":"a"}].
        writer.WriteStartArray();
        foreach (object key in dictionary.Keys)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("Key");
            serializer.Serialize(writer, key);
            writer.WritePropertyName("Value");
            serializer.Serialize(writer, dictionary[key]);
            writer.WriteEndObject();
        }
        writer.WriteEndArray();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (!CanConvert(objectType))
        {
            throw new Exception($"This converter is not for {objectType}.");
        }
        // Key and value types come from the requested type's generic arguments, and a
        // Dictionary<,> is built even when IDictionary<,> was asked for.
        var keyType = objectType.GetGenericArguments()[0];
        var valueType = objectType.GetGenericArguments()[1];

        var dictionaryType = typeof(Dictionary<,>);
        var dictionaryTypeGeneric = dictionaryType.MakeGenericType(keyType, valueType);
        IDictionary result = (IDictionary)Activator.CreateInstance(dictionaryTypeGeneric);

        // A null token yields null rather than an empty dictionary.
        if (reader.TokenType == JsonToken.Null)
            return null;

        // Loop until we're finished reading the dictionary
        while(reader.Read())
        {
            // Reading stops at the array's end, and each object start inside the array is one
            // entry.
            if (reader.TokenType == JsonToken.EndArray)
                return result;

            if (reader.TokenType == JsonToken.StartObject)
                AddObjectToDictionary(reader, result, serializer, keyType, valueType);
        }
        return result;
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType.IsGenericType && (objectType.GetGenericTypeDefinition() == typeof(IDictionary<,>) ||
                                            objectType.GetGenericTypeDefinition() == typeof(Dictionary<,>));
    }

    private void AddObjectToDictionary(JsonReader reader, IDictionary result, JsonSerializer serializer, Type keyType, Type valueType)
    {
        object key = null;
        object value = null;

        while (reader.Read())
        {
            // The entry is added only when its object closes, so the Key and Value properties may
            // come in either order. Dictionary.Add throws on a repeated key.
            if (reader.TokenType == JsonToken.EndObject && key != null)
            {
                result.Add(key, value);
                return;
            }
            
            var data = reader.Value.ToString();
            if (data == "Key")
            {
                reader.Read();
                key = serializer.Deserialize(reader, keyType);
            }
            else if (data == "Value")
            {
                reader.Read();
                value = serializer.Deserialize(reader, valueType);
            }
        }
    }
}
