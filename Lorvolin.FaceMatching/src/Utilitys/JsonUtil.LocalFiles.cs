using Newtonsoft.Json.Linq;
using System;
using System.IO;
using Lorvolin.FaceMatching.Classes.MainConst;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// Class about the operation of Json
    /// </summary>
    public partial class JsonUtil
    {
        /// <summary>
        /// Get the value of json
        /// </summary>
        /// <param name="jsonFilePath"> file path of json</param>
        /// <param name="title"> key of json</param>
        /// <returns>Return Object type result</returns>
        public static object GetJsonValue(string jsonFilePath, string title)
        {
            // Stays null when the file does not exist, so callers must handle a null result.
            object json_val = null;

            // Open the file
            if (!File.Exists(jsonFilePath))
            {
                return json_val;
            }

            // The reader is disposed at the end of the block, which releases the file before the
            // value is returned.
            using (StreamReader r = new StreamReader(jsonFilePath))
            {
                String jsonString = r.ReadToEnd();
                // The top level must be a JSON object that holds the key, or the cast or the
                // ToString call throws. The value comes back as text: a string without its quotes,
                // and a nested object or array as its JSON.
                var jsonStr = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(jsonString);

                // Get the value
                json_val = ((JObject)jsonStr)[title].ToString();
            }

            return json_val;
        }

        /// <summary>
        /// Get the value of json
        /// </summary>
        /// <param name="jsonstr">json string</param>
        /// <param name="title"> key of json</param>
        /// <returns> Return Object type result</returns>
        public static object GetJsonValue(string jsonstr, string title, bool flag)
        {
            // Same lookup as the file overload, but it parses the given text directly. An empty or
            // non-object string makes it throw.
            object json_val = null;

            // Analytical json
            var jsonStr = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(jsonstr);

            // Get the value
            json_val = ((JObject)jsonStr)[title].ToString();

            return json_val;
        }

        /// <summary>
        /// Get the local path to save json
        /// </summary>
        /// <returns></returns>
        public static string GetLocalPath()
        {
            //Create a file path
            return GlobalDefine.StrLocalPath + GlobalDefine.PATH_TIMEZONESETTINGINFO;
        }

        /// <summary>
        /// Get the local path to save json
        /// </summary>
        /// <returns></returns>
        public static string GetLocalConfigPath()
        {
            //Create a file path
            return GlobalDefine.StrLocalPath + GlobalDefine.ExcuteConfigPath;
        }

        /// <summary>
        /// Save time zone json to the local path
        /// </summary>
        /// <param name="jsonstr"> json content</param>
        public static void SaveTimezoneJson(String jsonstr)
        {
            //local path
            string localPath = GetLocalPath();
            //Save json
            File.WriteAllText(localPath, jsonstr);
        }

        /// <summary>
        /// Save Excute Config
        /// </summary>
        /// <param name="jsonstr"></param>
        public static void SaveExcuteConfig(String jsonstr)
        {
            //local path
            string localPath = GetLocalConfigPath();
            //Save json
            File.WriteAllText(localPath, jsonstr);
        }
    }
}
