using System.Collections.Generic;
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
            get
            {
                if (m_ItemDatas == null)
                {
                    m_ItemDatas = new Dictionary<int, ItemData>();
                    foreach (ItemData item in JsonConvert.DeserializeObject<List<ItemData>>(Text))
                    {
                        m_ItemDatas.Add(item.id, item);
                    }
                }
                return m_ItemDatas;
            }
        }

        public static Dictionary<int, ItemInfo> ItemInfos
        {
            get
            {
                if (m_ItemInfos == null)
                {
                    m_ItemInfos = new Dictionary<int, ItemInfo>();
                    foreach (ItemInfo item in JsonConvert.DeserializeObject<List<ItemInfo>>(Text))
                    {
                        m_ItemInfos.Add(item.id, item);
                    }
                }
                return m_ItemInfos;
            }
        }

        private static string Text
        {
            get { return Resources.Load<TextAsset>("Data/items").text; }
        }
    }
}
