/*
 * Deserializes JSON with System.Text.Json, filling public fields as well as properties, through
 * one shared options instance.
 */
using System.Text.Json;

namespace ETModel
{
    public static class JsonHelper
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }
}
