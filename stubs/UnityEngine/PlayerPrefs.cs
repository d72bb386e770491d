// Stand-in of Unity's PlayerPrefs (plain: kept in a JSON file in persistentDataPath).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps preferences in a JSON file in persistentDataPath, each value tagged "i:" or "s:" by
    /// kind. Unlike Unity, which writes to disk on Save or on quit, every SetInt, SetString and
    /// successful DeleteKey here rewrites the whole file at once.
    /// </summary>
    public class PlayerPrefs
    {
        static Dictionary<string, string> s_Data;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Data
        {
            get
            {
                if (s_Data == null)
                {
                    s_Data = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return s_Data;
            }
        }

        static void Put(string key, string value)
        {
            Data[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }

        static string Get(string key, string kind)
        {
            return Data.TryGetValue(key, out string v) && v.StartsWith(kind) ? v.Substring(2) : null;
        }

        public static void SetInt(string key, int value)
        {
            Put(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Put(key, "s:" + value);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, "i:");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, "s:") ?? defaultValue;
        }

        public static void DeleteKey(string key)
        {
            if (Data.Remove(key))
            {
                File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
            }
        }

        internal static void ResetAll()
        {
            File.Delete(FilePath);
            s_Data = null;
        }
    }
}
