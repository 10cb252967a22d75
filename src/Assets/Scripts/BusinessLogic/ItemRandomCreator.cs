/*
 * Turns a list of GenData entries into a weighted random source of BaseItemData. The constructor
 * fills a flat list of slots out of a 100-slot budget, where an entry's Probability is its number
 * of slots. GetRandomItemData then picks one slot uniformly, so a probability reads as a
 * percentage. Slots the list leaves unused are shared among the normal colours (id 0) that the
 * list did not mention.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FruitGarden
{
    /// <summary>
    /// 随机器
    /// </summary>
    public class ItemRandomCreator
    {
        /// <summary>
        /// 随机数据
        /// </summary>
        private List<GenData> genList;

        private int colorLimit = 0;

        /// <summary>
        /// Colours of id-0 entries already in the list; CreateDefaultData skips them when sharing
        /// out the remaining slots.
        /// </summary>
        private List<int> colorFlag;

        /// <summary>
        /// 概率表
        /// </summary>
        private List<BaseItemData> probabilityMap;

        /// <summary>
        /// Six normal-colour data objects, colours 0 to 5, shared by all creators for filling
        /// default slots.
        /// </summary>
        private static BaseItemData[] itemDatas;

        static ItemRandomCreator()
        { 
            itemDatas = new BaseItemData[6];
            for (int i =0; i < itemDatas.Length; i++) {
                itemDatas[i] = new BaseItemData(0, i, 1);
            }
        }


        public ItemRandomCreator(List<GenData> genList, int colorLimit)
        {
            this.genList = genList;
            this.colorLimit = colorLimit;
            colorFlag = new List<int>();
            probabilityMap = new List<BaseItemData>();
            InitGenData();
        }

        private void InitGenData()
        {
            int total = 100;
            colorFlag.Clear();
            probabilityMap.Clear();
            if (genList != null)
            {
                for (int i = 0; i < genList.Count; i++)
                {
                    GenData item = genList[i];
                    BaseItemData itemData = new BaseItemData(item.itemData);
                    if (item.itemData.id == 0)
                    {
                        // Normal entries whose colour is at or above the level's limit are dropped
                        // entirely, and their slots stay in the budget.
                        if (item.itemData.color >= colorLimit)
                        {
                            continue;
                        }
                        if (!colorFlag.Contains(item.itemData.color))
                        {
                            colorFlag.Add(item.itemData.color);
                        }
                    }

                    // An entry takes Probability slots while the budget lasts. An entry larger
                    // than what is left gets only the remainder, and later entries get nothing. A
                    // zero or negative probability adds no slots, though its colour is still
                    // flagged.
                    if (total >= item.Probability && item.Probability > 0)
                    {
                        total -= item.Probability;
                        for (int k = 0; k < item.Probability; k++)
                        {
                            probabilityMap.Add(itemData);
                        }
                    }
                    else if (total < item.Probability && total > 0)
                    {
                        for (int k = 0; k < total; k++)
                        {
                            probabilityMap.Add(itemData);
                        }
                        total = 0;
                    }
                }
            }
            CreateDefaultData(total);
        }

        private void CreateDefaultData(int remain)
        {
            if (genList == null)
            {
                genList = new List<GenData>();
            }
            int countPerColor = 0;
            // Example: colorLimit 4 and one entry of id 0, colour 2, probability 40 leave remain
            // 60 and amount 3. That gives countPerColor 20 and remainNum 0, so colours 0, 1 and 3
            // get 20 slots each beside colour 2's 40.
            int amount = colorLimit - colorFlag.Count;
            if (amount > 0)
            {
                countPerColor = Mathf.FloorToInt(remain / (float)amount);
            }
            else
            {
                countPerColor = Mathf.FloorToInt(remain / (float)colorLimit);
            }
            // Slots left over from the integer division go one each to colours 0, 1, 2 and so on,
            // in order, whether or not those colours were listed.
            int remainNum = remain % (amount > 0 ? amount : colorLimit);
            //色块随机
            for (int i = 0; i < colorLimit; i++)
            {
                if (colorFlag.Contains(i))
                {
                    continue;
                }
                for (int k = 0; k < countPerColor; k++)
                {
                    probabilityMap.Add(itemDatas[i]);
                }
            }

            if (remainNum > 0)
            {
                for (int j = 0; j < remainNum; j++)
                {
                    probabilityMap.Add(itemDatas[j]);
                }
            }
        }

        /// <summary>
        /// 获取随机items
        /// </summary>
        /// <returns></returns>
        public BaseItemData GetRandomItemData()
        {
            // The slot list must be non-empty: with zero entries, Random.Range(0, 0) returns 0 and
            // the indexer throws.
            int index = Random.Range(0, probabilityMap.Count);
            return probabilityMap[index];
        }
    }
}
