using System.Collections.Generic;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Helpers
{
    public static class JSONHelper
    {
        /// <summary>
        /// The names and values of a JSON object such as {"Folder":"Exports","Overwrite":"true"};
        /// empty for an empty or null string.
        /// </summary>
        public static Dictionary<string, string> ConvertJSONStringToDictionary(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new Dictionary<string, string>();
            }
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
        }
    }
}
