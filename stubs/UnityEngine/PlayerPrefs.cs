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
        internal static Dictionary<string, int> data;

        public static string FilePath
        {
            get => path ?? Environment.GetEnvironmentVariable("FRUITGARDEN_PREFS") ?? Path.GetFullPath("playerprefs.json");
            set { path = value; data = null; }
        }

        static Dictionary<string, int> Data => data ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Data[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }
    }
}
