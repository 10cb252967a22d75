/*
 * Data classes for a level as Main.StartGame deserializes it from JSON with Newtonsoft, plus
 * GameData for per-game counters and LevelInfo for splitting a level number. Fields are public so
 * the serializer fills them. A field that the JSON leaves out keeps its initializer: hp 1,
 * colorLimit 6, useDefault true, and empty roadList and targetList.
 */
using System.Collections.Generic;

namespace FruitGarden
{
    /// <summary>
    /// 物件数据
    /// </summary>
    public class BaseItemData
    {
        public int id;
        public int color;
        public int hp = 1;

        /// <summary>
        /// Newtonsoft uses this parameterless constructor and then sets the fields.
        /// </summary>
        public BaseItemData()
        {
        }

        public BaseItemData(int id, int color, int hp = 1)
        {
            this.id = id;
            this.color = color;
            this.hp = hp;
        }

        /// <summary>
        /// Copies id, color and hp into a new, independent object.
        /// </summary>
        public BaseItemData(BaseItemData data)
            : this(data.id, data.color, data.hp)
        {
        }
    }

    /// <summary>
    /// 格子边上的物件数据(栏杆、出口、道路)
    /// </summary>
    public class OutItemData : BaseItemData
    {
        public int row;
        public int col;
        public int direction;
    }

    /// <summary>
    /// 倒计时数据
    /// </summary>
    public class RemainData
    {
        public int remain;
        public int id;
        public int color;

        public RemainData(int remain, int id, int color)
        {
            this.remain = remain;
            this.id = id;
            this.color = color;
        }
    }

    /// <summary>
    /// 随机生成概率
    /// </summary>
    public class GenData
    {
        public int Probability;
        public BaseItemData itemData;
    }

    /// <summary>
    /// 生成格
    /// </summary>
    public class GenSquareData
    {
        public int row;
        public int col;
        /// <summary>
        /// Stays true unless the JSON sets it to false.
        /// </summary>
        public bool useDefault = true;
        public List<GenData> genList;

        public GenSquareData()
        {
        }

        public GenSquareData(int row, int col)
        {
            this.row = row;
            this.col = col;
        }
    }

    /// <summary>
    /// 传送门(起点到终点)
    /// </summary>
    public class RelationData
    {
        public int beginRow;
        public int beginCol;
        public int endRow;
        public int endCol;
    }

    /// <summary>
    /// 收集目标
    /// </summary>
    public class CollectData
    {
        public BaseItemData itemData;
        public int count;
    }

    /// <summary>
    /// 关卡数据
    /// </summary>
    public class LevelData
    {
        public int level;
        public int maxRows;
        public int maxCols;
        public int moves;
        public int colorLimit = 6;
        public int star1;
        public int star2;
        public int star3;
        public bool[] squareFlag;
        public BaseItemData[] bottomItems;
        public BaseItemData[] middleItems;
        public BaseItemData[] coverItems;
        public List<OutItemData> outItems;
        public List<RelationData> doorList;
        public List<OutItemData> exitList;
        public List<List<OutItemData>> roadList = new List<List<OutItemData>>();
        public List<GenSquareData> genSquareList;
        public List<GenData> defaultGenList;
        public List<CollectData> targetList = new List<CollectData>();
        /// <summary>
        /// LevelGuideData lives in the global namespace, not FruitGarden.
        /// </summary>
        public List<LevelGuideData> guideDataList;
    }

    /// <summary>
    /// 一局游戏的数据
    /// </summary>
    public class GameData
    {
        public int remainStep;
        public int totalScore;
        public int matchCombo;
        public int currentCombo;
        public List<int> targetCount = new List<int>();

        /// <summary>
        /// remainStep starts from the level's moves. targetCount copies each target count in
        /// targetList order, so counting down during play leaves LevelData unchanged.
        /// </summary>
        public GameData(LevelData data)
        {
            remainStep = data.moves;
            foreach (CollectData collect in data.targetList)
            {
                targetCount.Add(collect.count);
            }
        }
    }

    /// <summary>
    /// 开始关卡的信息
    /// </summary>
    public class LevelInfo
    {
        public int big_level;
        public int small_level;
        public LevelData data;

        public LevelInfo(int level, LevelData data)
        {
            // 48 levels per group: level 1 gives (0,1), 48 gives (0,48), 49 gives (1,1). Level 0
            // gives (0,0) because C# division truncates.
            big_level = (level - 1) / 48;
            small_level = (level - 1) % 48 + 1;
            this.data = data;
        }
    }
}
