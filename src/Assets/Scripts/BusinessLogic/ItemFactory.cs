/*
 * Builds the board's item GameObjects from prefabs loaded out of Resources, and hands out weighted
 * random item data. A singleton, found in the scene or instantiated on first use, loads one prefab
 * and one pool per entry of Data.ItemDatas in Awake. Assigning levelData then builds one
 * ItemRandomCreator per generator square, plus a shared default creator. GenRandomItem picks a
 * creator, draws a BaseItemData and passes it to CreateItem, which instantiates the prefab for
 * that id, fills in color, life and kind, and parents it under LevelManager's itemsRoot. Awake
 * must run before levelData is set, because Initialized clears the creator map that Awake creates.
 */
using DuloGames.UI;
using LuaFramework;
using System.Collections.Generic;
using UnityEngine;

namespace FruitGarden
{
    /// <summary>
    /// Two colour ranges exist side by side. The colorLimit field (default 6, refreshed by
    /// ResetData) feeds CreateItem's random colour and GenRandomMatchItem, while every
    /// ItemRandomCreator is built with levelData.colorLimit instead.
    /// </summary>
    public class ItemFactory : MonoBehaviour
    {
        /// <summary>
        /// Serializes the first creation in the Instance getter so that two threads cannot both
        /// build a factory.
        /// </summary>
        private static readonly object lockObject = new object();
        private static ItemFactory _instance;

        /// <summary>
        /// 上一次color的数量
        /// </summary>
        private int colorLimit = 6;

        /// <summary>
        /// 棋盘数据
        /// </summary>
        private LevelData m_levelData;

        /// <summary>
        /// 物件种类
        /// </summary>
        private GameObject matchItemPrefab;

        /// <summary>
        /// The only obstacle prefab; CreateObstacle maps kind 1 to it.
        /// </summary>
        private GameObject obstaclePrefab1;

        /// <summary>
        /// Instantiated by CreateOverlay for OverlayType.OIL.
        /// </summary>
        private GameObject oilPrefab;

        /// <summary>
        /// Instantiated by CreateOverlay for OverlayType.Lock.
        /// </summary>
        private GameObject lockPrefab;


        
        /// <summary>
        /// 对象池
        /// </summary>
        private ObjectPoolManager objPoolManager;

        /// <summary>
        /// 保持原始大小
        /// </summary>
        private Vector3 originalScale;

        /// <summary>
        /// 默认随机棋盘物体创建器
        /// </summary>
        private ItemRandomCreator defaultCreator;

        /// <summary>
        /// Rebuilt by every Initialized call with six normal colours at probability 16 each;
        /// CreateNativeCreator traces the resulting slot counts.
        /// </summary>
        public ItemRandomCreator nativeCreator;

        /// <summary>
        /// 棋盘数据
        /// </summary>
        private Dictionary<int, GameObject> prefabMap;
        /// <summary>
        /// One pool per item id, filled in Awake next to prefabMap. Release returns objects through
        /// the pool manager by item name, not through this map.
        /// </summary>
        private Dictionary<int, GameObjectPool> itemObjPoolMap;
        /// <summary>
        /// 物件随机器
        /// </summary>
        private Dictionary<GenSquareData, ItemRandomCreator> creatorMap;

        #region base mothed

        /// <summary>
        /// 单例
        /// </summary>
        public static ItemFactory Instance
        {
            get
            {
                // Double-checked creation: the outer test keeps the common path free of locking,
                // and the inner test stops a thread that waited on the lock from building a second
                // instance.
                if (_instance == null)
                {
                    lock (lockObject)
                    {
                        if (_instance == null)
                        {
                            // Reuses a scene object named "Level" if one exists; otherwise
                            // Prefabs/Level is instantiated from Resources.
                            GameObject factory = GameObject.Find("Level");
                            if(factory == null) {
                                var prefab = Resources.Load<GameObject>("Prefabs/Level");
                                factory = Instantiate(prefab);
                            }
                            _instance = factory.GetComponent<ItemFactory>();
                            // A Level object without the component gets one added, so Instance
                            // still returns a factory.
                            if (_instance == null)
                            {
                                _instance = factory.AddComponent<ItemFactory>();
                            }
                            return _instance;
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 棋盘数据
        /// </summary>
        public LevelData levelData
        {
            get
            {
                return m_levelData;
            }
            set
            {
                m_levelData = value;
                // Setting the board data rebuilds every creator. Assigning it before Awake has run
                // fails, because creatorMap is still null at that point.
                Initialized();
            }
        }


        #endregion

        #region unity mothed

        void Awake()
        {
            // A factory already registered through Instance is kept; only the first one to wake
            // claims the static slot when it is empty.
            if (_instance == null)
                _instance = this;

            objPoolManager = AppFacade.Instance.GetManager<ObjectPoolManager>("ObjectPoolManager");
            itemObjPoolMap = new Dictionary<int, GameObjectPool>();
            matchItemPrefab = Resources.Load<GameObject>("Prefabs/Items/MatchItem");
            obstaclePrefab1 = Resources.Load<GameObject>("Prefabs/Items/Obstacle_1");
            oilPrefab = Resources.Load<GameObject>("Prefabs/Items/oil");
            lockPrefab = Resources.Load<GameObject>("Prefabs/Items/lock");
            prefabMap = new Dictionary<int, GameObject>();
            creatorMap = new Dictionary<GenSquareData, ItemRandomCreator>();
            foreach (ItemData itemData in Data.ItemDatas.Values)
            {
                // The prefab path is Prefabs/Items/ plus the item's name, so each ItemData name
                // must match a prefab in Resources.
                var res = Resources.Load<GameObject>("Prefabs/Items/" + itemData.name);
                // Dictionary.Add throws if two item entries share an id.
                prefabMap.Add(itemData.id, res);
                // Overwritten on every pass, so it ends as the local scale of the last prefab in
                // the loop; CreateItem applies this one scale to every item it builds.
                originalScale = res.transform.localScale;
                // The pool is registered under the item's name with arguments 0 and 200; Release
                // later looks it up by that same name.
                itemObjPoolMap.Add(itemData.id, objPoolManager.CreatePool(itemData.name, 0, 200, res));
            }
        }

        private void CreateNativeCreator()
        {
            List<GenData> result = new List<GenData>();
            // Trace through InitGenData: six entries of 16 use 96 of the 100 slots, and every
            // colour is flagged, so the leftover 4 go to colours 0 to 3. The result is 17 slots
            // each for colours 0–3 and 16 each for colours 4 and 5.
            for (int i = 0; i < 6; i++)
            {
                GenData gen = new GenData();
                gen.Probability = 16;
                gen.itemData = new BaseItemData(0, i, 1);
                result.Add(gen);
            }

            nativeCreator = new ItemRandomCreator(result, 6);
        }

        /// <summary>
        /// 初始化方法
        /// </summary>
        private void Initialized()
        {
            // Clearing first lets levelData be reassigned for a new level without duplicate-key
            // errors.
            creatorMap.Clear();

            defaultCreator = new ItemRandomCreator(levelData.defaultGenList, levelData.colorLimit);
            CreateNativeCreator();
            foreach (GenSquareData squareData in levelData.genSquareList)
            {
                // Squares flagged useDefault, or without a gen list, share the single
                // defaultCreator object instead of getting their own.
                if (squareData == null || squareData.useDefault || squareData.genList == null)
                {
                    creatorMap.Add(squareData, defaultCreator);
                    continue;
                }

                // Each custom square gets its own creator, built with the level's colorLimit
                // rather than the factory's colorLimit field.
                creatorMap.Add(squareData, new ItemRandomCreator(squareData.genList, levelData.colorLimit));
            }
        }

        #endregion

        public void ResetData()
        {
            // Only the field used by CreateItem's colour -1 case and by GenRandomMatchItem
            // changes; creators keep the limit they were built with until levelData is assigned
            // again.
            colorLimit = LevelManager.Instance.data.colorLimit;
        }

        /// <summary>
        /// 创建物体
        /// </summary>
        /// <param name="baseData"></param>
        /// <returns></returns>
        public Item CreateItem(BaseItemData baseData)
        {
            Item item = null;
            GameObject prefab = null;
            BaseItemData data = baseData;
            // HAPPY_DOG items get a copy made with the copy constructor; every other id keeps the
            // object the caller passed.
            if (baseData.id == (int)ItemType.HAPPY_DOG)
                data = new BaseItemData(baseData);

            // An id without a loaded prefab makes CreateItem return null.
            if (prefabMap.TryGetValue(data.id, out prefab))
            {
                GameObject itemObj = Instantiate(prefab);
                item = itemObj.GetComponent<Item>();

                // Id 0 with colour -1 means "pick a colour". Random.Range with int bounds excludes
                // the upper bound, so with colorLimit 6 the pick is 0 to 5. The pick is written
                // back into data so that the item and its data agree.
                if (data.id == 0 && data.color == -1)
                {
                    item.color = Random.Range(0, colorLimit);
                    data.color = item.color;
                }
                else
                {
                    item.color = data.color;
                }

                item.destroying = false;
                item.life = data.hp;
                // Kind comes from Data.ItemInfos, so the id must exist there as well as in
                // prefabMap, or the lookup throws.
                item.kinds = Data.ItemInfos[data.id].kind;
                item.transform.SetParent(LevelManager.Instance.itemsRoot);
                item.transform.localScale = originalScale;
                item.SetItemData(data);
                // The new item is not on any square yet; callers such as Obstacle.UpdateVirus
                // place it with Square.AddItem.
                item.square = null;
                item.Refresh();
                item.SetItemMask();
                // Sprite masks are recomputed for the level after every creation.
                LevelManager.Instance.UpdateSpriteMask();
            }
            return item;
        }

        public void Release(int id, GameObject itemObj)
        {
            
            // The name lookup must succeed for the object to go back into the pool created under
            // that name in Awake.
            string name = Data.ItemDatas[id].name;
            var item = itemObj.GetComponent<Item>();
            if (item == item.square.MiddleItem)
            {
                Debug.Log("oh no");
            }
            objPoolManager.Release(name, itemObj);
        }
        /// <summary>
        /// 创建转换道具
        /// </summary>
        public Item CreateRandomGift()
        {
            //小鸡炸弹          
            int id = 0;
            int color = 0;
            // rnd runs 0–99: 0–24 gives STRIPE_H (25%), 25–49 gives STRIPE_V (25%), 50–79 gives
            // BOMB (30%) and 80–99 gives DAZZLE (20%). For example, rnd 62 yields a BOMB.
            int rnd = Random.Range(0, 100);
            if (rnd < 25)
            {
                id = (int)ItemType.STRIPE_H;
            }
            else if (rnd < 50)
            {
                id = (int)ItemType.STRIPE_V;
            }
            else if (rnd < 80)
            {
                id = (int)ItemType.BOMB;
            }
            else
            {
                id = (int)ItemType.DAZZLE;
            }
             
            // Non-DAZZLE gifts get colour 0, 1 or 2; DAZZLE keeps colour 0.
            if (id != (int)ItemType.DAZZLE) {
                color = Random.Range(0, 3);
            }
            return CreateItem(new BaseItemData(id, color, 1));
        }



        /// <summary>
        /// 创建物体
        /// </summary>
        /// <param name="kind"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        private MatchItem CreateMatchItem(int kind, int color)
        {
            int mid = 0;
            // Kinds 0–4 map to GRID_1, STRIPE_H, STRIPE_V, DAZZLE and BOMB; any other kind leaves
            // mid at 0, and the prefab registered for id 0 is used.
            switch (kind)
            {
                case 0:
                    mid = (int)ItemType.GRID_1; break;
                case 1:
                    mid = (int)ItemType.STRIPE_H; break;
                case 2:
                    mid = (int)ItemType.STRIPE_V; break;
                case 3:
                    mid = (int)ItemType.DAZZLE; break;
                case 4:
                    mid = (int)ItemType.BOMB; break;
                default:
                    break;
            }
            GameObject prefab = null;
            if (prefabMap.TryGetValue(mid, out prefab))
            {
                // kinds stores the kind as passed, while the attached data always has id 0, the
                // given colour and hp 1.
                MatchItem item = Instantiate(prefab).GetComponent<MatchItem>();
                item.color = color;
                item.kinds = kind;
                item.life = 1;
                item.Refresh();
                item.transform.SetParent(LevelManager.Instance.itemsRoot);

                BaseItemData bd = new BaseItemData(0, color, 1);
                item.SetItemData(bd);
                return item;
            }

            return null;
        }

        public Obstacle CreateObstacle(int kind, int life)
        {
            Obstacle item = null;
            // Only kind 1 is mapped to a prefab.
            switch (kind)
            {
                case 1:
                    GameObject obj = Instantiate(obstaclePrefab1);
                    item = obj.GetComponent<Obstacle>();
                    break;
            }

            item.life = life;
            item.Refresh();
            item.transform.SetParent(LevelManager.Instance.itemsRoot);
            return item;
        }

        public Overlay CreateOverlay(int kind, int life)
        {
            Overlay item = null;
            GameObject obj = null;
            switch (kind)
            {
                case (int)OverlayType.OIL:
                    obj = Instantiate(oilPrefab);
                    item = obj.GetComponent<Overlay>();
                    break;
                case (int)OverlayType.Lock:
                    obj = Instantiate(lockPrefab);
                    item = obj.GetComponent<Overlay>();
                    break;
            }
            // Life is set before Refresh, because Overlay.Refresh picks its sprite from life.
            item.life = life;
            item.Refresh();
            item.transform.SetParent(LevelManager.Instance.itemsRoot);
            return item;
        }

        /// <summary>
        /// 创建随机的匹配物件
        /// </summary>
        /// <returns></returns>
        public MatchItem GenRandomMatchItem(int kind =0)
        {
            // The colour is drawn from 0 up to colorLimit - 1; the default kind 0 produces a
            // GRID_1 item.
            int color = Random.Range(0, colorLimit);
            return CreateMatchItem(kind, color);
        }

        /// <summary>
        /// 创建随机的物体
        /// </summary>
        /// <returns></returns>
        public Item GenRandomItem(GenSquareData data, ItemRandomCreator creator = null)
        {
            Square target = LevelManager.Instance.GetSquare(data.row, data.col);

            // Precedence: an explicit creator wins, then the square's entry in creatorMap, then
            // defaultCreator. The map lookup uses GenSquareData's own equality.
            if (creator == null && !creatorMap.TryGetValue(data, out creator))
            {
                creator = defaultCreator;
            }

            BaseItemData bd = creator.GetRandomItemData();

            return CreateItem(bd);
        }

        public Sprite GetItemSprite(int id, int index)
        {
            Sprite[] sprite = GetItemSprites(id);
            return sprite[index];
        }

        public Sprite[] GetItemSprites(int id)
        {
            GameObject prefab = null;

            // Sprites are read from the prefab asset's Item component without instantiating
            // anything; an unknown id returns null.
            if (prefabMap.TryGetValue(id, out prefab))
            {
                Item item = prefab.GetComponent<Item>();
                return item.itemSprites;
            }

            return null;
        }

        private void OnDestroy()
        {
            // Only the registered instance clears the static slot, so destroying a second factory
            // leaves Instance intact.
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
