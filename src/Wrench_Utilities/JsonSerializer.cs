using Newtonsoft.Json;

namespace Wrench_Utilities
{
    /// <summary>
    /// Reads and writes objects of a type as JSON.
    /// </summary>
    public static class JsonSerializer<T>
    {
        /// <summary>The object that the JSON text stands for (the type's default when the text is empty).</summary>
        public static T DeSerialize(string sJson)
        {
            return string.IsNullOrWhiteSpace(sJson) ? default(T) : JsonConvert.DeserializeObject<T>(sJson);
        }
    }
}
