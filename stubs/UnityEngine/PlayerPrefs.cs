// Stand-in for UnityEngine (the Unity engine): PlayerPrefs kept in a JSON file
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string path;
        internal static Dictionary<string, object> data;

        public static string FilePath
        {
            get => path ?? Environment.GetEnvironmentVariable("FRUITGARDEN_PREFS") ?? Path.GetFullPath("playerprefs.json");
            set { path = value; data = null; }
        }

        static Dictionary<string, object> Data => data ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Put(key, (long)value);
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));

        static void Put(string key, object value)
        {
            Data[key] = value;
            Save();
        }
    }
}
