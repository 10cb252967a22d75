// Stand-in for UnityEngine (the Unity engine): PlayerPrefs kept in a JSON file
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static string m_FilePath;
        /// <summary>
        /// 读进内存的存档，null 表示下次用时再读文件
        /// </summary>
        internal static Dictionary<string, int> data;

        /// <summary>
        /// 存档文件：宿主给的路径，没有就用环境变量 FRUITGARDEN_PREFS，再没有就是当前目录的 playerprefs.json
        /// </summary>
        public static string FilePath
        {
            get
            {
                if (m_FilePath != null)
                {
                    return m_FilePath;
                }
                return Environment.GetEnvironmentVariable("FRUITGARDEN_PREFS") ?? Path.GetFullPath("playerprefs.json");
            }
            set
            {
                m_FilePath = value;
                data = null;
            }
        }

        private static Dictionary<string, int> Data
        {
            get
            {
                if (data == null)
                {
                    if (File.Exists(FilePath))
                    {
                        data = JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(FilePath));
                    }
                    else
                    {
                        data = new Dictionary<string, int>();
                    }
                }
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            if (Data.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Data[key] = value;
            // Every SetInt rewrites the whole file at once here, whereas Unity keeps changes in
            // memory until Save is called or the application quits.
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }
    }
}
