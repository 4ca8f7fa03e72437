using Newtonsoft.Json;
using System;

namespace MyUtilities
{
    /// <summary>
    /// Newtonsoft JSON helpers.
    /// </summary>
    public class JsonUtils
    {
        public static string GenerateJsonStringFromObject(object objectToConvert, bool indented)
        {
            return JsonConvert.SerializeObject(objectToConvert, indented ? Formatting.Indented : Formatting.None);
        }

        /// <summary>
        /// Returns default(T) and logs the reason when the text can't be read as T; never throws.
        /// </summary>
        public static T GenerateObjectFromJsonString<T>(string jsonString)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(jsonString);
            }
            catch (Exception e)
            {
                ErrorLoggingUtils.writeToLogFile("Could not read JSON as " + typeof(T).Name + ": " + e.Message);
                return default(T);
            }
        }
    }
}
