/*
 * Wraps Json.NET so that a null object serializes to null and a null or empty string deserializes
 * to default(T) instead of being parsed.
 */
using Newtonsoft.Json;

namespace Common.CoreStandard.Helpers
{
    public static class SerializationHelper
    {
        public static string Serialize(object @object)
        {
            if (@object == null)
            {
                return null;
            }
            return JsonConvert.SerializeObject(@object);
        }

        public static T Deserialize<T>(string serializedObject)
        {
            if (string.IsNullOrEmpty(serializedObject))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(serializedObject);
        }
    }
}
