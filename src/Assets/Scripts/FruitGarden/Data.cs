/*
 * Reads the JSON array in the items text asset and caches it twice: once as ItemData and once as
 * ItemInfo. Each cache is a dictionary keyed by id, built on first access, and later reads return
 * the cached dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace FruitGarden
{
    /// <summary>
    /// 物件预制
    /// </summary>
    public class ItemData
    {
        public int id;
        public string name;
    }

    /// <summary>
    /// 物件信息
    /// </summary>
    public class ItemInfo
    {
        public int id;
        public int kind;
        public int score;
        public string soundName;
    }

    /// <summary>
    /// 物件表(Resources/Data/items)
    /// </summary>
    public static class Data
    {
        private static Dictionary<int, ItemData> m_ItemDatas;
        private static Dictionary<int, ItemInfo> m_ItemInfos;

        public static Dictionary<int, ItemData> ItemDatas
        {
            get { return m_ItemDatas ?? (m_ItemDatas = Load<ItemData>(item => item.id)); }
        }

        public static Dictionary<int, ItemInfo> ItemInfos
        {
            get { return m_ItemInfos ?? (m_ItemInfos = Load<ItemInfo>(item => item.id)); }
        }

        private static Dictionary<int, T> Load<T>(System.Func<T, int> keyOf)
        {
            // Each call loads and parses the asset again. An id that appears twice makes
            // ToDictionary throw, and a missing asset throws before any parsing.
            return JsonConvert.DeserializeObject<List<T>>(Resources.Load<TextAsset>("Data/items").text).ToDictionary(keyOf);
        }
    }
}
