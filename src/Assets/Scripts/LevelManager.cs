using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LuaFramework;
using PribeZa.UI;
using DG.Tweening;

namespace FruitGarden
{
    /// <summary>
    /// Awake keeps only the first instance and reads child objects by fixed paths (BG, StartPos,
    /// SelectFrame, ObjsRoot, ObjsRoot/Cells, ObjsRoot/CellMask and its Items child), and BG is
    /// dereferenced at once, so the Level prefab must contain them.
    /// </summary>
    public class LevelManager : MonoBehaviour
    {
        /// <summary>
        /// Guards the lazy creation inside Instance; the null test is repeated inside the lock, so
        /// a caller that waited on the lock reuses the object the first caller built instead of
        /// making a second one.
        /// </summary>
        private static readonly object lockObject = new object();

        private static LevelManager _instance;
        /// <summary>
        /// With no live instance, instantiates the Level prefab from Resources. Instantiating an
        /// active object runs Awake, which already stores the component in _instance; GetComponent
        /// then stores the same component, and AddComponent is the fallback when the prefab has
        /// none. OnDestroy clears _instance, so the next access after destruction builds a fresh
        /// copy.
        /// </summary>
        public static LevelManager Instance {
            get {
                if (_instance == null) {
                    lock (lockObject) {
                        if (_instance == null) {
                            GameObject prefab = Resources.Load<GameObject>("Prefabs/Level");
                            GameObject go = Instantiate(prefab);
                            // The clone is renamed so it shows as Level rather than the default
                            // clone name.
                            go.name = "Level";
                            if (go == null) {
                                return null;
                            }
                            _instance = go.GetComponent<LevelManager>();
                            if (_instance == null) {
                                _instance = go.AddComponent<LevelManager>();
                            }
                            return _instance;
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Raised on every entry into PLAYING, after the win/lose check and the per-turn resets in
        /// the setter.
        /// </summary>
        private VoidEvent m_OnGamePlaying = new VoidEvent();
        /// <summary>
        /// Raised on entry into PAUSE; the setter returns right after it.
        /// </summary>
        private VoidEvent m_OnGamePause = new VoidEvent();
        /// <summary>
        /// Raised with (new state, previous state) on every real change, before any state-specific
        /// work; Awake adds GameStateChanged as a listener.
        /// </summary>
        private GameStateEvent m_OnGameStateChanged = new GameStateEvent();

        /// <summary>
        /// Optional item placed once at round start by ReadyStartGame, which sets it back to null
        /// whether or not a square was found for it.
        /// </summary>
        public BaseItemData GiftData;

        /// <summary>
        /// Fetched from AppFacade in Awake; every sound in this class is played through it, so it
        /// must exist before the first state entry.
        /// </summary>
        public SoundManager SoundMgr;

        /// <summary>
        /// Set by CheckWinOrLose and cleared by StartGame and ContinueLife; once set,
        /// CheckWinOrLose returns early and the PLAYING entry skips the end-of-turn resets.
        /// </summary>
        private bool m_IsWin;
        public bool IsWin {
            get { return m_IsWin; }
        }

        /// <summary>
        /// Same life cycle as m_IsWin. Both can be true together when the last target is met on the
        /// last move, and then the win branch is taken.
        /// </summary>
        private bool m_IsLose;
        public bool IsLose {
            get { return m_IsLose; }
        }

        /// <summary>
        /// Read only by HandleInput, so pausing blocks taps, drags and props while destroying,
        /// tweening and falling keep running.
        /// </summary>
        private bool m_IsPause = false;

        /// <summary>
        /// Exposes the same event instance for its whole life, so listeners added elsewhere stay
        /// attached across rounds.
        /// </summary>
        public GameStateEvent OnGameStateChanged {
            get {
                return m_OnGameStateChanged;
            }
        }

        private List<Item> destroyList = new List<Item>();
        private List<MiddleItem> fallList = new List<MiddleItem>();
        /// <summary>
        /// Both door maps are re-created by AdjustDoor for each level at the grid's size, and a
        /// null entry means no door at that cell. CalculateItemFall reads this one to send an item
        /// from a door's begin cell to its end cell.
        /// </summary>
        private RelationData[,] doorMap;// 起点查找终点
        /// <summary>
        /// CheckVerticalAccess reads this map while walking upward, jumping from a door's end cell
        /// back to its begin cell.
        /// </summary>
        private RelationData[,] doorMap2;// 终点查找起点

        private Sprite[] roadSprites = new Sprite[12];

        /// <summary>
        /// Door effects, exit markers and mask cells made for the current level; EndGame destroys
        /// every object listed here and empties the list.
        /// </summary>
        private List<GameObject> cellMaskList = new List<GameObject>();

        /// <summary>
        /// Background object shown by StartGame and hidden by Awake and EndGame.
        /// </summary>
        private GameObject BG;

        /// <summary>
        /// 标记关卡
        /// </summary>
        public int locationLevel;

        // 地图方格
        public Transform startPos;
        public Transform cell;
        // 物品们
        public Transform itemsRoot;
        // 选中框
        public Transform selectFrame;

        // 等待标记
        private bool m_TweenFlag = false;

        // 关卡数据
        public LevelData data;
        /// <summary>
        /// Replaced with new GameData(data) on every StartGame; holds totalScore, remainStep,
        /// matchCombo, currentCombo and the per-target remaining counts that CheckWinOrLose reads.
        /// </summary>
        public GameData gameData;

        /// <summary>
        /// 关卡json文本
        /// </summary>
        public TextAsset levelJson;

        // 病毒是否可以生长
        private bool VirusCanGrow = false;

        /// <summary>
        /// Assigning the current value does nothing, so entry work runs only on real transitions.
        /// Assignments nest: entering PLAYING can switch to Win or OVER inside CheckWinOrLose, and
        /// entering FALLING can switch to TWEENING, each finishing its own entry work before the
        /// outer call continues.
        /// </summary>
        public GameState GameState {
            get {
                return m_GameState;
            }
            set {
                if (m_GameState == value) {
                    return;
                }

                // The old value is saved before overwriting so the change event and
                // GameStateChanged can tell which state was left.
                m_PreGameState = m_GameState;
                m_GameState = value;

                m_OnGameStateChanged.Invoke(m_GameState, m_PreGameState);

                if (value == GameState.PAUSE) {
                    m_OnGamePause.Invoke();
                    return;
                }

                // TWEENING needs no entry work; HandleGameState polls it each frame until tweens
                // and destroys are finished.
                if (value == GameState.TWEENING) {
                    return;
                }

                // Entering PLAYING first settles win or lose and clears any half-made selection;
                // m_OnGamePlaying still fires afterwards even if the check switched the state to
                // Win or OVER in between.
                if (value == GameState.PLAYING) {
                    CheckWinOrLose();
                    ResetSelect();

                    // Only an undecided round gets the end-of-turn work: combo praise and counter
                    // reset, the virus flag re-armed, the guide reset, and, when no guide step is
                    // due, a search for possible moves by the AI.
                    if (!m_IsWin && !m_IsLose) {
                        ResetGameData();
                        ReSetGameFlag();
                        LevelGuideManager.Instance.ResetGuide();
                        if (!(LevelGuideManager.Instance.CheckDoGuide())) {
                            AI.Instance.OnCheckPossibleCombines();
                        }
                    }

                    m_OnGamePlaying.Invoke();
                    return;
                }

                // SWITCHING has no entry work; the swap animation runs and other code later moves
                // the state on.
                if (value == GameState.SWITCHING) {
                    return;
                }

                // Paths need a still board: if every middle item has landed, paths are computed
                // and animations started; otherwise the state drops to TWEENING, whose poll brings
                // it back here once tweens and destroys are done. HandleGameState then waits in
                // FALLING until IsAllItemsFallFinish before matching again.
                if (value == GameState.FALLING) {
                    // 计算物品下落动画
                    if (IsAllItemsFallFinish()) {
                        CalculateItemFall();
                        StartItemFallAnim();
                    }
                    else {
                        // Nested assignment; TWEENING's entry does nothing, so control returns
                        // here and the method ends with the state left at TWEENING.
                        GameState = GameState.TWEENING;
                    }

                    return;
                }

                // OVER reports the failure through OnGameFailed, which sends its message once per
                // attempt, then picks the page to show.
                if (value == GameState.OVER) {
                    Instance.OnGameFailed();
                    if (ADState.hasVideo) {
                        // GameFreePage is shown when ADState.hasVideo is set, GameFailedPage
                        // otherwise.
                        TTUIPage.ShowPage<GameFreePage>();
                    }
                    else {
                        TTUIPage.ShowPage<GameFailedPage>();
                    }
                    return;
                }

                // The bonus phase does not start here directly: HandleBonusTime runs as the
                // completion callback of the praise word.
                if (value == GameState.Win) {
                    SoundMgr.Play("Sounds/sound_bonus_time", Vector3.zero, 1.0f);
                    EffectManager.Instance.PopPraiseWord(EffectName.MOVE_BONUS, 0, HandleBonusTime);
                    return;
                }

                // UPDATE runs square updates and the road shift once per player move;
                // HandleGameState turns UPDATE into TWEENING on the next frame so shifted items
                // can settle and fall.
                if (value == GameState.UPDATE) {
                    OnUpdate();
                    return;
                }
            }
        }

        /// <summary>
        /// True only while the round is undecided, the state is PLAYING and no guide step is
        /// running; any one of these failing blocks the UI.
        /// </summary>
        public bool CanShowUI()
        {
            return !(Instance.IsWin || Instance.IsLose || Instance.GameState != GameState.PLAYING || LevelGuideManager.Instance.guideing);
        }

        /// <summary>
        /// Registered in Awake; leaving PLAYING for any other state clears the AI move hints.
        /// </summary>
        protected void GameStateChanged(GameState current, GameState pre)
        {
            if (pre == GameState.PLAYING && current != GameState.PLAYING) {
                // 清空提示
                AI.Instance.ResetTips();
            }
        }

        /// <summary>
        /// Keeps the first instance only. Child transforms are found by fixed paths and prefabs and
        /// effects are loaded from Resources here, which replaces any values set on the public
        /// prefab fields in the inspector.
        /// </summary>
        protected void Awake()
        {
            if (_instance == null) {
                _instance = this;
            }

            m_ObjsRoot = transform.Find("ObjsRoot");

            squarePrefab = Resources.Load<GameObject>("Prefabs/Square");
            startPos = transform.Find("StartPos");
            cell = transform.Find("ObjsRoot/Cells");
            selectFrame = transform.Find("SelectFrame");
            // Stored for the Square layer; GetRaycastSquare hits any 2D collider, so this value
            // does not filter input.
            m_SquareLayer = LayerMask.NameToLayer("Square");

            cellMaskPrefab = Resources.Load<GameObject>("Prefabs/CellMask");

            interBarPrefab = Resources.Load<GameObject>("Prefabs/inter_bar");
            outerBarPrefab = Resources.Load<GameObject>("Prefabs/outer_bar");
            doorPrefab = Resources.Load<GameObject>("Effects/Common/effect_WarpGate");
            exitPrefab = Resources.Load<GameObject>("Prefabs/exit");

            // Both collections are created once here and reused by every level; CalculateItemFall
            // and GetMatch clear them before use.
            newGenItem = new List<List<MiddleItem>>();
            _globalMatchMap = new Dictionary<int, Square>();

            SoundMgr = AppFacade.Instance.GetManager<SoundManager>("SoundManager");

            // 方块破碎事件
            GlobalDelegate.OnItemInterCrash = OnItemInterCrash;
            // The crash delegates are assigned with =, so they replace whatever handler
            // GlobalDelegate held before rather than adding to it.
            GlobalDelegate.OnItemExterCrash = OnItemExterCrash;

            // Added once per Awake, so the listener stays for the object's lifetime and is not
            // duplicated by later rounds.
            m_OnGameStateChanged.AddListener(GameStateChanged);

            // BG stays hidden until StartGame shows it.
            BG = transform.Find("BG").gameObject;
            BG.SetActive(false);

             // Must run here because StartGame later writes to m_SpriteMask through SetMaskTexture
             // and places items under itemsRoot.
             initSpriteMask();
        }

        /// <summary>
        /// 隐藏关卡管理对象
        /// </summary>
        public void init()
        {
            // Only deactivates the object; OnDisable then unsubscribes from the Square crash
            // events until the next StartGame.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 新开一局游戏后重置当前游戏的一局状态标志位
        /// </summary>
        private void ReSetGameFlag()
        {
            // Called each time play resumes with the round undecided, so the virus may grow once
            // per turn until SetVirusGrowFlag clears the flag.
            VirusCanGrow = true;
        }

        /// <summary>
        /// Thresholds are tested in rising order and each later pass overrides the earlier result.
        /// Example with star1 = 1000, star2 = 3000, star3 = 5000: a score of 3500 passes the first
        /// two tests and returns 2; a score of 900 returns 0.
        /// </summary>
        public int GetCurrentStarCount()
        {
            int result = 0;
            if (gameData.totalScore >= data.star1) {
                result = 1;
            }

            if (gameData.totalScore >= data.star2) {
                result = 2;
            }

            if (gameData.totalScore >= data.star3) {
                result = 3;
            }

            return result;
        }

        private void initSpriteMask()
        {
            // Items are parented under the SpriteMask object so the mask built from the grid clips
            // them to the board's shape.
            itemsRoot = transform.Find("ObjsRoot/CellMask/Items");
            m_MaskObj = transform.Find("ObjsRoot/CellMask").gameObject;
            m_SpriteMask = m_MaskObj.GetComponent<SpriteMask>();
        }

        private void SetMaskTexture(Texture2D tex2d) {
            // A new sprite covering the whole texture with a centred pivot is built on every call;
            // StartGame calls this once per level.
            m_SpriteMask.sprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0.5f, 0.5f), 99.6f);
        }

        /// <summary>
        /// 设置病毒生长标志位（禁止再次生长）
        /// </summary>
        public void SetVirusGrowFlag(bool flag) {
            // The argument has no effect on the result; the flag is cleared and stays false until
            // ReSetGameFlag runs on the next undecided PLAYING entry.
            VirusCanGrow = false;
        }

        /// <summary>
        /// 获得病毒是否可以生长(是否在生长的flag)
        /// </summary>
        public bool GetVirusGrowFlag()
        {
            // True means growth is still allowed in the current turn.
            return VirusCanGrow;
        }

        public void HandleBonusTime()
        {
            // Entry point of the bonus phase, passed as the callback of the Win praise word.
            StartCoroutine(OnHandleBonusTime());
        }

        /// <summary>
        /// Spends each leftover move on one random candidate from GetAllNormalMatchItem, which
        /// keeps middle items that are not falling, not destroying and whose IsSpecial() is true.
        /// Each pick decrements remainStep, flies a bonus effect to it and, in the effect callback,
        /// replaces it with a kind 1 or 2 item of the same colour worth 200 points. Example: 3
        /// moves and 5 candidates give 3 conversions, +600 score and about 0.6 s of picks before
        /// the 1.5 s pause.
        /// </summary>
        IEnumerator OnHandleBonusTime()
        {
            yield return new WaitForSeconds(0.5f);
            List<Item> itemlist = GetAllNormalMatchItem();

            List<Item> bonuslist = new List<Item>();
            int remain = gameData.remainStep;

            if (gameData.remainStep > 0) {
                // Stops when moves or candidates run out, whichever comes first; if candidates run
                // out first the leftover moves stay in remainStep.
                while (gameData.remainStep > 0 && itemlist.Count > 0) {
                    int random = UnityEngine.Random.Range(0, itemlist.Count);
                    gameData.remainStep--;

                    // The moves display is refreshed after each single move is spent, so the
                    // counter ticks down one by one.
                    AppFacade.Instance.SendMessageCommand("UPDATE_MOVES", gameData);

                    SoundMgr.Play("Sounds/sound_throw", Vector3.zero, 1.0f);
                    EffectManager.Instance.DoBonus(
                        new Vector3(-1, 4, 0),
                        itemlist[random].transform.position,
                        itemlist[random],
                        (item1) => {
                            // The integer overload of Random.Range excludes its upper bound, so
                            // kind is 1 or 2.
                            int kind = UnityEngine.Random.Range(1, 3);
                            Item targetitem = ItemFactory.Instance.CreateItem(new BaseItemData(kind, item1.color));
                            // The new item goes into the picked item's square, replacing it in
                            // that layer.
                            item1.square.AddItem(targetitem);
                            targetitem.PlayAnimation("ChangeToStripe");
                            bonuslist.Add(targetitem);
                            // Each converted item adds 200 to the score, and the score display is
                            // refreshed per conversion.
                            gameData.totalScore += 200;

                            AppFacade.Instance.SendMessageCommand("UPDATE_SCORE", gameData);

                            SoundMgr.Play("Sounds/sound_create", Vector3.zero, 1.0f);
                        });

                    // Removing the pick keeps the same item from being chosen twice in one bonus
                    // run.
                    itemlist.Remove(itemlist[random]);
                    yield return new WaitForSeconds(0.2f);
                }

                yield return new WaitForSeconds(1.5f);
                // TWEENING leads on to FALLING, where, with m_IsWin set, HandleGameState detonates
                // the remaining specials one at a time before OnFinallyWord shows the win.
                GameState = GameState.TWEENING;
            } else {
                // With no moves left there is nothing to convert, so the win page follows after a
                // short wait.
                yield return new WaitForSeconds(0.5f);
                OnGameWin();
            }
        }

        private void OnGameWin()
        {
            // Starts at 1, so a finished level reports at least one star even below star1; with
            // star2 = 3000 a score of 500 still gives 1.
            int win_star = 1;
            if (gameData.totalScore >= data.star2) {
                win_star = 2;
            }

            if (gameData.totalScore >= data.star3) {
                win_star = 3;
            }

            // LevelComplete receives the level number, the star count and the final score.
            LevelCompleteData completedata = new LevelCompleteData(data.level, win_star, gameData.totalScore);
            InitScript.LevelComplete(completedata);

            // Message 30 is sent only when this attempt had no failure; after a continue
            // hasFirstLose stays true and the message is skipped.
            if (!hasFirstLose) {
                SDKData sdkData = new SDKData();
                sdkData.ID = 30;
                sdkData.intValue = data.level;
                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallAndroid(new MsgInfo(30, sdkData));
            }
            // 显示面板
            TTUIPage.ShowPage<GameWinPage>();
        }

        /// <summary>
        /// Reset by StartGame; once the first failure sets it, later failures do not send message
        /// 29 again and OnGameWin does not send message 30.
        /// </summary>
        private bool hasFirstLose = false;
        public void OnGameFailed()
        {
            Debug.Log("Enter Game Failed");

            // Only the first failure of an attempt reaches the SDK, with the level number as its
            // value.
            if (!hasFirstLose) {
                Debug.Log("Do Game Failed");
                hasFirstLose = true;
                SDKData sdkData = new SDKData();
                sdkData.ID = 29;
                sdkData.intValue = data.level;
                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallAndroid(new MsgInfo(29, sdkData));
            }
        }

        public void UpdateSpriteMask()
        {
            
        }

        /// <summary>
        /// The Square crash events are static, so subscribing here and removing in OnDisable ties
        /// score updates to this object being active; EndGame's deactivation and StartGame's
        /// reactivation cycle them each round.
        /// </summary>
        protected void OnEnable()
        {
            Square.OnSquareInterCrash.AddListener(OnSquareInterCrash);
            Square.OnSquareExterCrash.AddListener(OnSquareExterCrash);
        }

        protected void Start()
        {
            // The select frame starts hidden before any level is loaded.
            ResetSelect();
        }

        private void OnUpdate()
        {
            // Each square's OnUpdate runs before the road shift, and currentCombo is then set to 1
            // rather than 0.
            List<Square> squarelist = GetAllSquares();
            for (int i = 0; i < squarelist.Count; i++) {
                Square square = squarelist[i];
                if (square != null) {
                    square.OnUpdate();
                }
            }
            UpdateRoad();

            gameData.currentCombo = 1;
        }

        /// <summary>
        /// Moves every item layer one cell along each road, the last cell wrapping to the first.
        /// Cells are handled from the second-last back to the first so each source is read before
        /// it is overwritten, and the last cell's items are cached first for the wrap. Example road
        /// A, B, C: C's items are saved, C takes B's, B takes A's, and A takes the saved ones.
        /// </summary>
        private void UpdateRoad()
        {
            if (data.roadList == null) {
                return;
            }

            for (int i = 0; i < data.roadList.Count; i++) {
                List<OutItemData> list = data.roadList[i];
                // A road needs at least two cells to shift; shorter lists are left alone.
                if (list.Count < 2) {
                    continue;
                }

                OutItemData out_o = list[list.Count - 1];
                Square square_o = GetSquare(out_o.row, out_o.col);
                BottomItem bottomcache = square_o.BottomItem;
                MiddleItem middlecache = square_o.MiddleItem;
                CoverItem covercache = square_o.CoverItem;

                for (int j = list.Count - 2; j >= 0; j--) {
                    OutItemData out1 = list[j];
                    OutItemData out2 = list[j + 1];
                    Square square1 = GetSquare(out1.row, out1.col);
                    Square square2 = GetSquare(out2.row, out2.col);

                    square2.BottomItem = square1.BottomItem;
                    square2.MiddleItem = square1.MiddleItem;
                    square2.CoverItem = square1.CoverItem;
                    // Each moved item's square reference is repointed to the cell it now sits in,
                    // so later lookups through item.square find the right cell.
                    if (square2.BottomItem != null) {
                        square2.BottomItem.square = square2;
                    }
                    if (square2.MiddleItem != null) {
                        square2.MiddleItem.square = square2;
                    }
                    if (square2.CoverItem != null) {
                        square2.CoverItem.square = square2;
                    }
                    // TransferTo is called on the receiving cell with the cell the items came
                    // from.
                    square2.TransferTo(square1);
                }

                OutItemData out_f = list[0];
                Square square_f = GetSquare(out_f.row, out_f.col);
                square_f.BottomItem = bottomcache;
                square_f.MiddleItem = middlecache;
                square_f.CoverItem = covercache;

                if (square_f.BottomItem != null) {
                    square_f.BottomItem.square = square_f;
                }
                if (square_f.MiddleItem != null) {
                    square_f.MiddleItem.square = square_f;
                }
                if (square_f.CoverItem != null) {
                    square_f.CoverItem.square = square_f;
                }
                // The wrap from last to first uses plain TransferTo when the two cells touch
                // orthogonally; otherwise the directions stored for both ends are passed along.
                if (IsNeighbor(square_f, square_o)) {
                    square_f.TransferTo(square_o);
                }
                else {
                    square_f.TransferTo(square_o, out_o.direction, out_f.direction);
                }
            }
        }

        /// <summary>
        /// Each road cell gets its direction from the level data; called once per StartGame after
        /// the grid exists.
        /// </summary>
        private void SetSquareAsRoad()
        {
            if (data.roadList == null) {
                return;
            }

            for (int i = 0; i < data.roadList.Count; i++) {
                List<OutItemData> list = data.roadList[i];
                for (int j = 0; j < list.Count; j++) {
                    OutItemData out_info = list[j];
                    Square square = GetSquare(out_info.row, out_info.col);
                    square.SetAsRoad(out_info.direction);
                }
            }
        }

        /// <summary>
        /// 调整地图上的分隔条
        /// </summary>
        public void AdjustSquaresFrame()
        {
            // Visits every grid position, holes included, because holes need inner corner pieces
            // as well.
            for (int i = 0; i < data.maxRows; i++) {
                for (int j = 0; j < data.maxCols; j++) {
                    Square square = GetSquare(i, j);
                    AdjustSquareFrame(i, j);
                }
            }
        }

        /// <summary>
        /// For a cell with a square, one outer bar object is created lazily next to the square, and
        /// each of its four corners enables at most one piece. For a hole, an inner bar is placed
        /// at the edge of the left or right neighbour and enables a corner for each pair of
        /// orthogonal neighbours that both exist. When no case applies, nothing is created.
        /// </summary>
        private void AdjustSquareFrame(int row, int col)
        {
            int flag = 0;
            int bornum = 0;

            GameObject obj = null;

            Square square = GetSquare(row, col);
            if (square != null) {
                Square left = GetLeftNeighbor(square);
                Square up = GetUpNeighbor(square);
                Square right = GetRightNeighbor(square);
                Square bottom = GetBottomNeighbor(square);
                Square lu = GetLUNeighbor(square);
                Square lb = GetLBNeighbor(square);
                Square ru = GetRUNeighbor(square);
                Square rb = GetRBNeighbor(square);

                // left top
                if (left == null && up == null && lu == null) {
                    if (obj == null)
                    {
                        obj = Instantiate(outerBarPrefab, square.transform.parent);
                        obj.transform.position = square.transform.position;
                    }
                    obj.transform.Find("upLeftFrame").gameObject.SetActive(true);
                } else if (lu == null && left != null && up == null) {
                    if (obj == null)
                    {
                        obj = Instantiate(outerBarPrefab, square.transform.parent);
                        obj.transform.position = square.transform.position;
                    }
                    obj.transform.Find("upFrame_1").gameObject.SetActive(true);
                } else if (lu == null && left == null && up != null) {
       

                    if (obj == null)
                    {
                        obj = Instantiate(outerBarPrefab, square.transform.parent);
                        obj.transform.position = square.transform.position;
                    }

                    obj.transform.Find("leftFrame_1").gameObject.SetActive(true);
                }

                // right top
                if (right == null && up == null && ru == null) {
                    if (obj == null)
                    {
                        obj = Instantiate(outerBarPrefab, square.transform.parent);
                        obj.transform.position = square.transform.position;
                    }
                    obj.transform.Find("upRightFrame").gameObject.SetActive(true);
                } else if (ru == null && right != null && up == null) {
                    if (obj == null)
                    {
                        obj = Instantiate(outerBarPrefab, square.transform.parent);
                        obj.transform.position = square.transform.position;
                    }
                    obj.transform.Find("upFrame_2").gameObject.SetActive(true);
                } else if (ru == null && right == null && up != null) {
                    if (obj == null)
                    {
                        obj = Instantiate(outerBarPrefab, square.transform.parent);
                        obj.transform.position = square.transform.position;
                    }
                    obj.transform.Find("rightFrame_1").gameObject.SetActive(true);
                }

                // bottom left
                if (left == null && bottom == null && lb == null) {
                    if (obj == null)
                    {
                        obj = Instantiate(outerBarPrefab, square.transform.parent);
                        obj.transform.position = square.transform.position;
                    }
                    obj.transform.Find("bottomLeftFrame").gameObject.SetActive(true);
                } else if (lb == null && left != null && bottom == null) {
                    if (obj == null)
                    {
                        obj = Instantiate(outerBarPrefab, square.transform.parent);
                        obj.transform.position = square.transform.position;
                    }
                    obj.transform.Find("bottomFrame_1").gameObject.SetActive(true);
                } else if (lb == null && left == null && bottom != null) {
                    if (obj == null)
                    {
                        obj = Instantiate(outerBarPrefab, square.transform.parent);
                        obj.transform.position = square.transform.position;
                    }
                    obj.transform.Find("leftFrame_2").gameObject.SetActive(true);
                }

                // bottom right
                if (right == null && bottom == null && rb == null) {
                    if (obj == null)
                    {
                        obj = Instantiate(outerBarPrefab, square.transform.parent);
                        obj.transform.position = square.transform.position;
                    }
                    obj.transform.Find("bottomRightFrame").gameObject.SetActive(true);
                } else if (rb == null && right != null && bottom == null) {
                    if (obj == null)
                    {
                        obj = Instantiate(outerBarPrefab, square.transform.parent);
                        obj.transform.position = square.transform.position;
                    }
                    obj.transform.Find("bottomFrame_2").gameObject.SetActive(true);
                } else if (rb == null && right == null && bottom != null) {
                    if (obj == null)
                    {
                        obj = Instantiate(outerBarPrefab, square.transform.parent);
                        obj.transform.position = square.transform.position;
                    }
                    obj.transform.Find("rightFrame_2").gameObject.SetActive(true);
                }
            }
            else {
                // With no square here only the four orthogonal neighbours matter; diagonals are
                // not looked at.
                Square left = GetSquare(row, col - 1);
                Square up = GetSquare(row - 1, col);
                Square right = GetSquare(row, col + 1);
                Square bottom = GetSquare(row + 1, col);

                // left top
                if (left != null && up != null) {
                    if (obj == null)
                    {
                        obj = Instantiate(interBarPrefab);
                        // The first corner that applies decides where the inner bar sits; later
                        // corners only switch on more pieces of the same object.
                        obj.transform.position = left.GetRightPos();
                    }

                    obj.transform.Find("upLeftFrame").gameObject.SetActive(true);
                }

                // right top
                if (right != null && up != null) {
                    if (obj == null)
                    {
                        obj = Instantiate(interBarPrefab);
                        obj.transform.position = right.GetLeftPos();
                    }

                    obj.transform.Find("upRightFrame").gameObject.SetActive(true);
                }

                // bottom left
                if (left != null && bottom != null) {
                    if (obj == null)
                    {
                        obj = Instantiate(interBarPrefab);
                        obj.transform.position = left.GetRightPos();
                    }

                    obj.transform.Find("bottomLeftFrame").gameObject.SetActive(true);
                }

                // bottom right
                if (right != null && bottom != null) {
                    if (obj == null)
                    {
                        obj = Instantiate(interBarPrefab);
                        obj.transform.position = right.GetLeftPos();
                    }

                    obj.transform.Find("bottomRightFrame").gameObject.SetActive(true);
                }
            }
        }

        public void ResetSelect()
        {
            // Clears both selection paths: the pointer flag and the stored square, which is also
            // told it was deselected, then hides the frame.
            _isSelected = false;
            if (_selectSquare != null) {
                _selectSquare.OnDeSelected();
                _selectSquare = null;
            }

            selectFrame.gameObject.SetActive(false);
        }

        /// <summary>
        /// Must run after data is assigned, because GameData is built from the level data; pause
        /// and tween flags are cleared so a previous round cannot block the new one.
        /// </summary>
        private void InitGameData()
        {
            ItemFactory.Instance.ResetData();

            m_IsPause = false;
            m_TweenFlag = false;

            gameData = new GameData(data);
        }

        /// <summary>
        /// Pops praise for the combo chain of the move just finished: 3 gives word 0, 4 gives 1, 5
        /// gives 2 and 6 or more gives 3; chains below 3 get none. Both combo counters are zeroed
        /// afterwards whether or not a word was shown.
        /// </summary>
        private void ResetGameData()
        {
            if (!m_IsWin && !m_IsLose) {
                if (gameData.matchCombo == 3) {
                    EffectManager.Instance.PopPraiseWord(EffectName.COMBO_WORD, 0);
                    SoundMgr.Play("Sounds/word/word_good1", Vector3.zero, 1.0f);
                }
                else if (gameData.matchCombo == 4) {
                    EffectManager.Instance.PopPraiseWord(EffectName.COMBO_WORD, 1);
                    SoundMgr.Play("Sounds/word/word_good2", Vector3.zero, 1.0f);
                }
                else if (gameData.matchCombo == 5) {
                    EffectManager.Instance.PopPraiseWord(EffectName.COMBO_WORD, 2);
                    SoundMgr.Play("Sounds/word/word_good3", Vector3.zero, 1.0f);
                }
                else if (gameData.matchCombo >= 6) {
                    EffectManager.Instance.PopPraiseWord(EffectName.COMBO_WORD, 3);
                    SoundMgr.Play("Sounds/word/word_good4", Vector3.zero, 1.0f);
                }
            }

            gameData.matchCombo = 0;
            gameData.currentCombo = 0;
        }

        /// <summary>
        /// Backing fields of GameState; compared in the setter and polled in HandleGameState and
        /// HandleInput.
        /// </summary>
        private GameState m_GameState;
        private GameState m_PreGameState;
        
        /// <summary>
        /// Sound for an item crushed in its own square, looked up by item id in Data.ItemInfos; ids
        /// missing from the table play nothing.
        /// </summary>
        private void OnItemInterCrash(Item item)
        {
            if (item == null) {
                return;
            }

            ItemInfo info = null;
            if (Data.ItemInfos.TryGetValue(item.baseData.id, out info)) {
                float volume = 1.0f;
                // Ids 9, 6 and 3 play at half volume with the extra false argument; all other ids
                // use full volume.
                if (item.baseData.id == 9 || item.baseData.id == 6 || item.baseData.id == 3) {
                    SoundMgr.Play("Sounds/" + info.soundName, Vector3.zero, 0.5f, false);
                }
                else {
                    SoundMgr.Play("Sounds/" + info.soundName, Vector3.zero, volume);
                }
            }
        }

        /// <summary>
        /// Same lookup for items hit from a neighbouring square.
        /// </summary>
        private void OnItemExterCrash(Item item)
        {
            if (item == null) {
                return;
            }
            ItemInfo info = null;
            if (Data.ItemInfos.TryGetValue(item.baseData.id, out info)) {
                float volume = 1.0f;
                // Ids 9, 6 and 3 drop to 0.2 volume here; other ids play at 1.0.
                if (item.baseData.id == 9 || item.baseData.id == 6 || item.baseData.id == 3) {
                    volume = 0.2f;
                }
                SoundMgr.Play("Sounds/" + info.soundName, Vector3.zero, volume);
            }
        }

        /// <summary>
        /// Order matters: the old board is torn down by EndGame, which also deactivates the object,
        /// before it is reactivated; data is assigned before InitGameData builds GameData from it;
        /// doors, exits and roads are set up after the grid exists because they look squares up.
        /// </summary>
        public void StartGame(LevelData levelData)
        {
            // 给Android设置第几次打开某一关
            {
                // Message 28 carries the level number and is sent before any other setup.
                SDKData sdkData = new SDKData();
                sdkData.ID = 28;
                sdkData.intValue = levelData.level;
                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallAndroid(new MsgInfo(28, sdkData));
            }

            // 加载背景音乐
            SoundMgr.PlayBacksound("Sounds/music_gaming", true);

            EndGame();

            BG.SetActive(true);

            gameObject.SetActive(true);

            data = levelData;
            InitGameData();

            m_IsLose = false;
            m_IsWin = false;

            // A new attempt may report its first failure again.
            hasFirstLose = false;

            LevelGuideManager.Instance.Init(data.guideDataList);

            // The origin is shifted half the board left and up from StartPos: for 9 columns and 8
            // rows, x moves left by 4.5 × Square.SIZE and y up by 4 × Square.SIZE.
            Vector3 localStartPos = startPos.localPosition;
            localStartPos.x -= (Square.SIZE * (data.maxCols / 2.0f));
            localStartPos.y += (Square.SIZE * (data.maxRows / 2.0f));

            _squareArray = new Square[data.maxRows, data.maxCols];
            _createrList = new List<Square>();

            for (int i = 0; i < data.maxRows; i++) {
                for (int j = 0; j < data.maxCols; j++) {
                    // squareFlag and the three item arrays are row-major: with 9 columns, row 2
                    // column 3 is index 21.
                    int index = i * data.maxCols + j;
                    if (data.squareFlag[index]) {
                        GameObject squareObj = Instantiate(squarePrefab);
                        Square square = squareObj.GetComponent<Square>();
                        square.transform.SetParent(cell);
                        square.SetPosition(i, j, localStartPos);
                        _squareArray[i, j] = square;

                        // Row-0 squares are collected in _createrList.
                        if (i == 0) {
                            _createrList.Add(square);
                        }

                        // Layers are added bottom, middle, cover in that order for each square.
                        if (data.bottomItems[index] != null) {
                            Item item = ItemFactory.Instance.CreateItem(data.bottomItems[index]);
                            square.AddItem(item);
                        }
                        if (data.middleItems[index] != null) {
                            // The colour is read before CreateItem so the test below sees the
                            // level data's value.
                            int colorcache = data.middleItems[index].color;
                            Item item = ItemFactory.Instance.CreateItem(data.middleItems[index]);

                            square.AddItem(item);

                            // 防止开局直接三消
                            if (data.middleItems[index].id == 0 && colorcache == -1) {
                                // For a plain id 0 item whose colour was left at -1, colours 0, 1,
                                // 2 … are tried while the square still sits in a group of three or
                                // more, up to colorLimit tries. Example: the random colour makes
                                // three in a row, colour 0 is tried, and if that also matches
                                // colour 1, and so on; if every colour matches, the last one tried
                                // stays. The chosen colour is also written into data.middleItems.
                                int k = 0;
                                while (square.FindMatchAround(FindSeparating.NONE).Count > 2 && k < data.colorLimit) {
                                    data.middleItems[index].color = k;
                                    item = ItemFactory.Instance.CreateItem(new BaseItemData(0, k));
                                    square.AddItem(item);
                                    k++;
                                }
                            }

                            // item is the last one placed in this square, so the Show animation
                            // runs only when that final item has id 0.
                            if (item.baseData.id == 0) {
                                item.PlayAnimation("Show");
                            }
                        }
                        if (data.coverItems[index] != null) {
                            Item item = ItemFactory.Instance.CreateItem(data.coverItems[index]);
                            square.AddItem(item);
                        }
                    }
                }
            }

            // Built after every square exists so the holes in _squareArray show up in the mask.
            Texture2D tex2d = Util.CreateMaskTexture(_squareArray, data.maxRows, data.maxCols);
            SetMaskTexture(tex2d);

            // Out items are placed only where a square exists; other positions are skipped.
            if (data.outItems != null) {
                for (int i = 0; i < data.outItems.Count; i++) {
                    OutItemData out_i = data.outItems[i];
                    Square target = GetSquare(out_i.row, out_i.col);
                    if (target != null) {
                        Item item = ItemFactory.Instance.CreateItem(out_i);
                        target.AddItem(item);
                    }
                }
            }

            AdjustDoor();
            AdjustExit();
            SetSquareAsRoad();

            // Fills in default spawn cells when the level has none; must run before the first
            // CalculateItemFall.
            AdjustLevelData();

            ItemFactory.Instance.levelData = levelData;

            // True at the start so the first settled board goes straight to PLAYING without an
            // UPDATE pass.
            m_IsUpdate = true;

            
            DelayDoSomething(0.6f, () =>
            {
                TTUIPage.ShowPage<TargetPage>();//ui太卡 通过延迟显示
            });

        }

        /// <summary>
        /// Runs callback once after delay seconds of scaled time, through a coroutine on this
        /// object; the coroutine stops if the object is deactivated first.
        /// </summary>
        private void DelayDoSomething(float delay, Action callback)
        {
            StartCoroutine(OnDelayDoSomething(delay, callback));
        }

        IEnumerator OnDelayDoSomething(float delay, Action callback)
        {
            yield return new WaitForSeconds(delay);
            // A null callback only waits.
            if (callback != null)
            {
                callback();
            }
        }
        /// <summary>
        /// Call after StartGame. Without a gift, FALLING starts the first fill. With one, a random
        /// non-destroying item of id 0 is chosen, falling back to id 15; the gift takes that
        /// square's middle colour unless it is DAZZLE, is placed there, and the state goes to
        /// TWEENING, which later leads to FALLING. When no target is found the gift is dropped and
        /// FALLING starts.
        /// </summary>
        public void ReadyStartGame()
        {
            if (GiftData == null) {
                GameState = GameState.FALLING;
            }
            else {
                Square target = null;

                List<Item> fruitAll = GetAllItemByID(0);
                if (fruitAll.Count > 0) {
                    int random = UnityEngine.Random.Range(0, fruitAll.Count);
                    if (fruitAll[random] != null) {
                        target = fruitAll[random].square;
                    }
                }

                if (target == null) {
                    fruitAll = GetAllItemByID(15);
                    if (fruitAll.Count > 0) {
                        int random = UnityEngine.Random.Range(0, fruitAll.Count);
                        if (fruitAll[random] != null) {
                            target = fruitAll[random].square;
                        }
                    }
                }

                if (target != null && GiftData.id != (int)ItemType.DAZZLE) {
                    GiftData.color = target.MiddleItem.color;
                }

                if (target == null) {
                    GameState = GameState.FALLING;
                }
                else {
                    GameState = GameState.TWEENING;
                    Item item = ItemFactory.Instance.CreateItem(GiftData);
                    target.AddItem(item);
                    item.PlayAnimation("ChangeToStripe");
                }

                // Cleared on both paths, so a gift is used for one round only.
                GiftData = null;
            }
        }

        /// <summary>
        /// Sign 0 puts the effect 0.256 units below the square's centre and sign 1 the same
        /// distance above; other values leave it where Instantiate put it. Null squares are
        /// ignored.
        /// </summary>
        private void SetAsDoor(Square target, int sign)
        {
            if (target == null) {
                return;
            }

            GameObject obj = Instantiate(doorPrefab);

            if (sign == 0) {
                obj.transform.position = target.transform.position - Vector3.up * 0.256f;
            }
            else if (sign == 1) {
                obj.transform.position = target.transform.position - Vector3.down * 0.256f;
            }

            // Parented under ObjsRoot and tracked so EndGame removes it with the board.
            obj.transform.SetParent(m_ObjsRoot);
            cellMaskList.Add(obj);
        }

        private void SetAsExit(Square target)
        {
            if (target == null) {
                return;
            }

            GameObject obj = Instantiate(exitPrefab);
            // The marker sits 0.12 units above the square's bottom edge and is tracked for removal
            // in EndGame.
            obj.transform.position = target.GetBottomPos() + Vector3.up * 0.12f;
            cellMaskList.Add(obj);
        }

        private void AdjustExit()
        {
            if (data.exitList != null) {
                for (int i = 0; i < data.exitList.Count; i++) {
                    OutItemData info = data.exitList[i];
                    SetAsExit(GetSquare(info.row, info.col));
                }
            }
        }

        /// <summary>
        /// A door is registered only when both its cells exist; if two doors share a begin or end
        /// cell, the later entry overwrites the earlier one in that map.
        /// </summary>
        private void AdjustDoor()
        {
            doorMap = new RelationData[data.maxRows, data.maxCols];
            doorMap2 = new RelationData[data.maxRows, data.maxCols];
            if (data.doorList != null) {
                for (int i = 0; i < data.doorList.Count; i++) {
                    RelationData info = data.doorList[i];
                    Square beginSquare = GetSquare(info.beginRow, info.beginCol);
                    Square endSquare = GetSquare(info.endRow, info.endCol);
                    if (beginSquare != null && endSquare != null) {
                        SetAsDoor(beginSquare, 0);
                        SetAsDoor(endSquare, 1);
                        doorMap[beginSquare.row, beginSquare.col] = info;
                        doorMap2[endSquare.row, endSquare.col] = info;
                    }
                }
            }
        }
        // 给可待用格子位置添加遮盖
        private void AddMaskCell()
        {
            //坠落
            for (int i = 0; i < data.genSquareList.Count; i++) {
                // Spawn cells get a mask at their top edge, where new items appear; door begin
                // cells get one at the bottom edge and end cells at the top edge; road cells get
                // masks on their open edges according to direction.
                GenSquareData info = data.genSquareList[i];
                Square square = GetSquare(info.row, info.col);
                if (square == null) {
                    continue;
                }
                GameObject obj = Instantiate(cellMaskPrefab);
                cellMaskList.Add(obj);
                obj.transform.position = square.GetUpPos();
            }

            //传送门
            if (data.doorList != null) {
                for (int i = 0; i < data.doorList.Count; i++) {
                    RelationData info = data.doorList[i];

                    Square square_o = GetSquare(info.beginRow, info.beginCol);
                    Square square_f = GetSquare(info.endRow, info.endCol);
                    if (square_o != null) {
                        GameObject obj = Instantiate(cellMaskPrefab);
                        cellMaskList.Add(obj);
                        obj.transform.position = square_o.GetBottomPos();
                    }
                    if (square_f != null) {
                        GameObject obj = Instantiate(cellMaskPrefab);
                        cellMaskList.Add(obj);
                        obj.transform.position = square_f.GetUpPos();
                    }
                }
            }

            //道路
            if (data.roadList != null) {
                for (int i = 0; i < data.roadList.Count; i++) {
                    List<OutItemData> list = data.roadList[i];
                    for (int j = 0; j < list.Count; j++) {
                        OutItemData out_info = list[j];
                        Square square = GetSquare(out_info.row, out_info.col);
                        // Directions 0 and 1 mask top and bottom, 2 and 3 left and right, 4 and 11
                        // bottom and left, 5 and 9 right and bottom, 6 and 10 left and top, 7 and
                        // 8 top and right; each edge only where no neighbour square exists on that
                        // side.
                        if (out_info.direction == 0 ||
                            out_info.direction == 1) {
                            Square top = GetUpNeighbor(square);
                            if (top == null) {
                                GameObject obj = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(obj);
                                obj.transform.position = square.GetUpPos();
                            }

                            Square bottom = GetBottomNeighbor(square);
                            if (bottom == null) {
                                GameObject obj = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(obj);
                                obj.transform.position = square.GetBottomPos();
                            }
                        }
                        else if (out_info.direction == 2 ||
                             out_info.direction == 3) {
                            Square left = GetLeftNeighbor(square);
                            if (left == null) {
                                GameObject obj = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(obj);
                                obj.transform.position = square.GetLeftPos();
                            }

                            Square right = GetRightNeighbor(square);
                            if (right == null) {
                                GameObject obj = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(obj);
                                obj.transform.position = square.GetRightPos();
                            }
                        }
                        else if (out_info.direction == 4 ||
                             out_info.direction == 11) {
                            Square bottom = GetBottomNeighbor(square);
                            if (bottom == null) {
                                GameObject obj = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(obj);
                                obj.transform.position = square.GetBottomPos();
                            }

                            Square left = GetLeftNeighbor(square);
                            if (left == null) {
                                GameObject obj = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(obj);
                                obj.transform.position = square.GetLeftPos();
                            }
                        }
                        else if (out_info.direction == 5 ||
                             out_info.direction == 9) {

                            Square right = GetRightNeighbor(square);
                            if (right == null) {
                                GameObject obj = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(obj);
                                obj.transform.position = square.GetRightPos();
                            }

                            Square bottom = GetBottomNeighbor(square);
                            if (bottom == null) {
                                GameObject obj = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(obj);
                                obj.transform.position = square.GetBottomPos();
                            }
                        }
                        else if (out_info.direction == 6 ||
                             out_info.direction == 10) {
                            Square left = GetLeftNeighbor(square);
                            if (left == null) {
                                GameObject obj = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(obj);
                                obj.transform.position = square.GetLeftPos();
                            }
                            Square top = GetUpNeighbor(square);
                            if (top == null) {
                                GameObject obj = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(obj);
                                obj.transform.position = square.GetUpPos();
                            }
                        }
                        else if (out_info.direction == 7 ||
                             out_info.direction == 8) {

                            Square top = GetUpNeighbor(square);
                            if (top == null) {
                                GameObject obj = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(obj);
                                obj.transform.position = square.GetUpPos();
                            }

                            Square right = GetRightNeighbor(square);
                            if (right == null) {
                                GameObject obj = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(obj);
                                obj.transform.position = square.GetRightPos();
                            }
                        }
                    }
                }
            }
        }

        private void AdjustLevelData()
        {
            if (data.genSquareList != null) {
                // Null entries are removed first, so a list holding only nulls counts as empty
                // below.
                data.genSquareList.RemoveAll(info => info == null);
            }
            if (data.genSquareList == null || data.genSquareList.Count == 0) {
                if (data.genSquareList == null) {
                    data.genSquareList = new List<GenSquareData>();
                }

                // An empty or missing list becomes one spawn entry per column, each built as
                // GenSquareData(0, i); with 9 columns that is 9 entries for i = 0 to 8.
                for (int i = 0; i < data.maxCols; i++) {
                    GenSquareData info = new GenSquareData(0, i);
                    data.genSquareList.Add(info);
                }
            }
        }

        /// <summary>
        /// Cleared when a swap is accepted and set again when the settled board runs its single
        /// UPDATE pass.
        /// </summary>
        private bool m_IsUpdate = false;

        public void ShunXuInternalCrashItem(List<Square> squarelist, float time = 0.25f)
        {
            // Crushes each listed square's middle item one after another, time seconds apart.
            StartCoroutine(OnShunXuInternalCrashItem(squarelist, time));
        }
        
        IEnumerator OnShunXuInternalCrashItem(List<Square> squarelist, float time)
        {
            // m_TweenFlag holds TWEENING until the last crush so falling waits for the whole
            // sequence. Example: four squares at 0.25 s each keep the flag raised for about one
            // second.
            m_TweenFlag = true;
            for (int i = 0; i < squarelist.Count; i++) {
                Square square = squarelist[i];
                // Squares with no middle item or one already destroying are skipped without
                // waiting.
                if (square.MiddleItem != null && !square.MiddleItem.destroying) {
                    square.OnInternalCrash(CrashType.MATCH, null);

                    yield return new WaitForSeconds(time);
                }
            }
            m_TweenFlag = false;
        }

        public void EndGame()
        {
            BG.SetActive(false);

            // Items are collected before their squares are destroyed, while square references
            // still lead to them.
            List<Item> itemAll = GetAllItems();
            List<Square> squareAll = GetAllSquares();

            for (int i = 0; i < itemAll.Count; i++) {
                // Destroy takes effect at the end of the frame; StartGame replaces _squareArray
                // right after calling this, so the old squares are not reached through it again.
                Destroy(itemAll[i].gameObject);
            }

            for (int i = 0; i < squareAll.Count; i++) {
                Destroy(squareAll[i].gameObject);
            }

            foreach (GameObject cellMaskObj in cellMaskList) {
                Destroy(cellMaskObj);
            }
            cellMaskList.Clear();

            // Deactivation triggers OnDisable, which unsubscribes from the Square crash events.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Indexed [row, col], null where the level has no square; rebuilt by StartGame.
        /// </summary>
        private Square[,] _squareArray;
        /// <summary>
        /// Squares of row 0, filled by StartGame.
        /// </summary>
        private List<Square> _createrList;

        private SpriteMask m_SpriteMask;
        private GameObject m_MaskObj;

        /// <summary>
        /// Square picked by the first tap, cleared by ResetSelect.
        /// </summary>
        private Square _selectSquare;
        private GameObject _selectObj;

        /// <summary>
        /// Selection flag of the pointer-event path (OnSquareDown, OnSquareEnter); HandleInput
        /// tracks selection through _selectSquare instead.
        /// </summary>
        private bool _isSelected = false;

        /// <summary>
        /// Pause only affects input; see HandleInput.
        /// </summary>
        public bool IsPause()
        {
            return m_IsPause;
        }

        public void PauseGame()
        {
            m_IsPause = true;
        }

        public void ResumeGame()
        {
            m_IsPause = false;
        }

        /// <summary>
        /// Once either flag is set, nothing is re-checked. Win needs every remaining target count
        /// at zero or below, so an empty target list counts as won. Lose is set when no moves
        /// remain or when a RemainItem with id 17 has reached a remain of zero while not being
        /// destroyed. Win is tested first, so meeting the last target on the last move sets both
        /// flags and still switches to Win. Every path returns true.
        /// </summary>
        private bool CheckWinOrLose()
        {
            if (m_IsWin || m_IsLose) {
                return true;
            }

            // 都达到目标，过关
            bool targetWin = true;
            // 步数小于等于0，失败
            bool isLose = false;

            // Example: target counts [0, 2] keep targetWin false; [0, 0] leave it true.
            for (int i = 0; i < gameData.targetCount.Count; i++) {
                int targetCount = gameData.targetCount[i];
                if (targetCount > 0) {
                    targetWin = false;
                }
            }

            if (gameData.remainStep <= 0) {
                isLose = true;
            }

            // The lookup leaves out destroying items, so one being cleared this turn does not
            // cause a loss.
            List<Item> remainItemList = GetAllItemByID(17);
            for (int i = 0; i < remainItemList.Count; i++) {
                RemainItem remainItem = remainItemList[i] as RemainItem;
                if (remainItem != null && remainItem.remainData.remain <= 0 && !remainItem.destroying) {
                    isLose = true;
                    break;
                }
            }

            m_IsLose = isLose;
            m_IsWin = targetWin;

            if (targetWin) {
                GameState = GameState.Win;
            } else if (isLose) {

                GameState = GameState.OVER;
            }

            return true;
        }

        /// <summary>
        /// m_TweenFlag is raised by sequential crushes, the delayed second wave of THREE_HORIZONTAL
        /// and THREE_VERTICAL, and the same-colour effect; while it is up, TWEENING cannot move on
        /// to FALLING even if no item is tweening.
        /// </summary>
        private bool IsTweeningDone()
        {
            List<Item> itemAll = GetAllItems();
            if (m_TweenFlag) {
                return false;
            }

            for (int i = 0; i < itemAll.Count; i++) {
                if (itemAll[i].tweening) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only middle items are checked; RESWITCHING returns to PLAYING once this is true.
        /// </summary>
        private bool IsSwitchingDone()
        {
            List<MiddleItem> itemAll = GetAllMiddleItems();

            for (int i = 0; i < itemAll.Count; i++) {
                if (itemAll[i].isSwitching) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// DESTROYING moves to TWEENING, and TWEENING to FALLING, only when no item on the board is
        /// still destroying.
        /// </summary>
        private bool IsDestroyingDone()
        {
            List<Item> itemAll = GetAllItems();

            for (int i = 0; i < itemAll.Count; i++) {
                lock (itemAll[i]) {
                    if (itemAll[i].destroying) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns null before the first StartGame, outside the grid and at holes. Example with 9
        /// rows: row -1 and row 9 both give null; the neighbour helpers and scans rely on this
        /// instead of their own bounds checks.
        /// </summary>
        public Square GetSquare(int row, int col)
        {
            if (_squareArray == null) {
                return null;
            }

            if (row < 0 || row >= data.maxRows ||
                col < 0 || col >= data.maxCols) {
                return null;
            }

            return _squareArray[row, col];
        }

        public Square GetUpNeighbor(Square target)
        {
            if (target == null) {
                return null;
            }
            // Row numbers grow downward, so up is row - 1.
            return GetSquare(target.row - 1, target.col);
        }

        public Square GetBottomNeighbor(Square target)
        {
            if (target == null) {
                return null;
            }
            return GetSquare(target.row + 1, target.col);
        }

        public Square GetLeftNeighbor(Square target)
        {
            if (target == null) {
                return null;
            }
            return GetSquare(target.row, target.col - 1);
        }

        public Square GetRightNeighbor(Square target)
        {
            if (target == null) {
                return null;
            }
            return GetSquare(target.row, target.col + 1);
        }

        public Square GetLUNeighbor(Square target)
        {
            if (target == null) {
                return null;
            }
            // Diagonal at row - 1, col - 1; the next three helpers cover the other diagonals, each
            // null at edges and holes.
            return GetSquare(target.row - 1, target.col - 1);
        }

        public Square GetLBNeighbor(Square target)
        {
            if (target == null) {
                return null;
            }
            return GetSquare(target.row + 1, target.col - 1);
        }

        public Square GetRUNeighbor(Square target)
        {
            if (target == null) {
                return null;
            }
            return GetSquare(target.row - 1, target.col + 1);
        }

        public Square GetRBNeighbor(Square target)
        {
            if (target == null) {
                return null;
            }
            return GetSquare(target.row + 1, target.col + 1);
        }

        /// <summary>
        /// Orthogonal adjacency only; diagonal squares give false.
        /// </summary>
        public bool IsNeighbor(Square square1, Square square2)
        {
            if (square1 == null || square2 == null) {
                return false;
            }

            if (GetUpNeighbor(square1) == square2) {
                return true;
            }

            if (GetBottomNeighbor(square1) == square2) {
                return true;
            }

            if (GetLeftNeighbor(square1) == square2) {
                return true;
            }

            if (GetRightNeighbor(square1) == square2) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Order is up, bottom, left, right. With safe false the nulls are kept, so the list has
        /// four entries and each index stands for one side.
        /// </summary>
        public List<Square> GetNeighbors(Square target, bool safe = true)
        {
            List<Square> result = new List<Square>();

            if (target == null) {
                return result;
            }

            Square up = GetUpNeighbor(target);
            Square bottom = GetBottomNeighbor(target);
            Square left = GetLeftNeighbor(target);
            Square right = GetRightNeighbor(target);

            if (safe) {
                if (up != null) {
                    result.Add(up);
                }

                if (bottom != null) {
                    result.Add(bottom);
                }

                if (left != null) {
                    result.Add(left);
                }

                if (right != null) {
                    result.Add(right);
                }
            }
            else {
                result.Add(up);
                result.Add(bottom);
                result.Add(left);
                result.Add(right);
            }

            return result;
        }

        public void Retry()
        {
            // Tears the board down, then asks the facade to start the same level number again.
            LevelManager.Instance.EndGame();
            AppFacade.Instance.SendMessageCommand("StartGame", data.level);
        }

        public void ContinueLife(int step)
        {
            // The step argument does not change the amount; 5 moves are added. Clearing both flags
            // lets CheckWinOrLose judge afresh when PLAYING is entered below, while hasFirstLose
            // stays set.
            gameData.remainStep += 5;
            m_IsWin = false;
            m_IsLose = false;
            AppFacade.Instance.SendMessageCommand("UPDATE_MOVES", gameData);
            GameState = GameState.PLAYING;
        }

        public void Add5()
        {
            // Adds moves without touching the state or the win/lose flags.
            gameData.remainStep += 5;
            AppFacade.Instance.SendMessageCommand("UPDATE_MOVES", gameData);
        }

        public void OnSquareDown(Square target, UnityEngine.EventSystems.PointerEventData eventData)
        {
            Debug.LogFormat("On ({0},{1}) Down", target.row, target.col);
            // First tap selects and shows the frame; a tap while something is selected tries a
            // swap, and HandleItemSwitch clears the selection either way.
            if (!_isSelected) {
                _isSelected = true;
                _selectSquare = target;
                _selectSquare.OnSelected();
                selectFrame.gameObject.SetActive(true);
                selectFrame.position = _selectSquare.transform.position;
            }
            else {
                HandleItemSwitch(_selectSquare, target);
            }
        }

        public void OnSquareEnter(Square target, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Drag path: entering any square while selected tries a swap with the selected one.
            if (!_isSelected) {
                return;
            }
            HandleItemSwitch(_selectSquare, target);
            Debug.LogFormat("On ({0},{1}) Enter", target.row, target.col);
        }

        public List<MiddleItem> GetAllMiddleItems(bool sort = false)
        {
            List<MiddleItem> result = new List<MiddleItem>();
            List<Square> squareAll = GetAllSquares();
            // Sorting uses Square's own ordering; without sort the order follows GetAllSquares,
            // row by row.
            if (sort) {
                squareAll.Sort();
            }
            for (int i = 0; i < squareAll.Count; i++) {
                if (squareAll[i].MiddleItem == null) {
                    continue;
                }
                result.Add(squareAll[i].MiddleItem);
            }
            return result;
        }

        public List<Square> GetSquareByColor(int color)
        {
            List<Square> result = new List<Square>();
            List<Square> squareAll = GetAllSquares();

            foreach (Square square in squareAll) {
                // Only MatchItem middles count; squares with other middle items of the same colour
                // are left out.
                if (square.MiddleItem is MatchItem && square.MiddleItem.color == color) {
                    result.Add(square);
                }
            }

            return result;
        }

        public List<Item> GetAllItems()
        {
            List<Item> result = new List<Item>();
            List<Square> squareAll = GetAllSquares();
            for (int i = 0; i < squareAll.Count; i++) {
                Square target = squareAll[i];
                if (target.BottomItem != null) {
                    result.Add(target.BottomItem);
                }
                if (target.MiddleItem != null) {
                    result.Add(target.MiddleItem);
                }
                if (target.CoverItem != null) {
                    result.Add(target.CoverItem);
                }
                // Out items are included as well as the three layers, so this is the widest item
                // list in the class.
                if (target.OutItems != null) {
                    for (int j = 0; j < target.OutItems.Length; j++) {
                        if (target.OutItems[j] != null) {
                            result.Add(target.OutItems[j]);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks bottom, middle and cover layers but not out items; destroying items are left out
        /// unless includeDestroying is true.
        /// </summary>
        public List<Item> GetAllItemByID(int id, bool includeDestroying = false)
        {
            List<Item> result = new List<Item>();
            List<Square> squareAll = GetAllSquares();
            for (int i = 0; i < squareAll.Count; i++) {
                Square target = squareAll[i];
                if (target.BottomItem != null && target.BottomItem.baseData.id == id) {

                    if (includeDestroying) {
                        result.Add(target.BottomItem);
                    }
                    else if(!includeDestroying && !target.BottomItem.destroying)
                    {
                        result.Add(target.BottomItem);
                    }
                }
                if (target.MiddleItem != null && target.MiddleItem.baseData.id == id) {
                    if (includeDestroying) {
                        result.Add(target.MiddleItem);
                    }
                    else if(!includeDestroying && !target.MiddleItem.destroying)
                    {
                        result.Add(target.MiddleItem);
                    }
                }
                if (target.CoverItem != null && target.CoverItem.baseData.id == id) {
                    if (includeDestroying) {
                        result.Add(target.CoverItem);
                    }
                    else if(!includeDestroying && !target.CoverItem.destroying)
                    {
                        result.Add(target.CoverItem);
                    }
                }
            }
            return result;
        }

        public List<Item> GetAllMatchItem(bool includeDestroying = false)
        {
            List<Item> result = new List<Item>();
            List<Square> squareAll = GetAllSquares();
            for (int i = 0; i < squareAll.Count; i++) {
                Square target = squareAll[i];
                // Falling items are left out even when includeDestroying is true.
                if (target.MiddleItem is MatchItem && !target.MiddleItem.isFalling) {

                    if (includeDestroying) {
                        result.Add(target.MiddleItem);
                    }
                    else if (!includeDestroying && !target.MiddleItem.destroying) {
                        result.Add(target.MiddleItem);
                    }
                }
            }
            return result;
        }

        public List<Item> GetAllNormalMatchItem(bool includeDestroying = false)
        {
            List<Item> result = new List<Item>();
            List<Square> squareAll = GetAllSquares();
            for (int i = 0; i < squareAll.Count; i++) {
                Square target = squareAll[i];
                // Picks middle items for which IsSpecial() returns true, skipping falling ones.
                if (target.MiddleItem != null && !target.MiddleItem.isFalling && target.MiddleItem.IsSpecial()) {
                    if (includeDestroying) {
                        result.Add(target.MiddleItem);
                    }
                    else if (!includeDestroying && !target.MiddleItem.destroying) {
                        result.Add(target.MiddleItem);
                    }
                }
            }
            return result;
        }

        public void HandleItemSwitch(Square beSelect, Square beSwitch)
        {
            if (beSelect == null || beSwitch == null || beSelect == beSwitch) {
                return;
            }

            // Only orthogonal neighbours can swap. When SwitchWith accepts, m_IsUpdate is cleared
            // so the settled board gets one UPDATE pass, and the state becomes SWITCHING;
            // HandleGameState waits there until another call such as FindSwitchMatch sets
            // DESTROYING or RESWITCHING.
            if (IsNeighbor(beSelect, beSwitch)) {
                if (beSelect.SwitchWith(beSwitch)) {
                    m_IsUpdate = false;
                    GameState = GameState.SWITCHING;
                }
            }

            // Selection is reset whether or not the swap happened.
            ResetSelect();
        }

        /// <summary>
        /// Scratch map shared by GetMatch and FindMatchAround, holding squares already placed in a
        /// group; GetMatch clears it at the start of every pass.
        /// </summary>
        private Dictionary<int, Square> _globalMatchMap;

        /// <summary>
        /// Runs after each fall to find cascades. The NONE pass finds the groups to destroy, while
        /// the HORIZONTAL and VERTICAL passes decide which specials to create. Special colours are
        /// read before destruction and the special items are added afterwards, so they sit on
        /// squares just cleared. The result is true when any group was found.
        /// </summary>
        public bool DoGlobalMatch()
        {
            bool result = false;

            _globalMatchMap.Clear();

            List<Square> temp = null;
            List<Square> allSquares = GetAllSquares();

            List<List<Square>> matches = GetMatch(FindSeparating.NONE);

            List<GenInfo> infoList = new List<GenInfo>();
            List<List<Square>> result_vertical = GetMatch(FindSeparating.HORIZONTAL);
            foreach (List<Square> itemSquares in result_vertical) {
                // A group of five or more from the HORIZONTAL pass makes a DAZZLE with colour 0 on
                // its first square.
                if (itemSquares.Count >= 5) {
                    BaseItemData dataTemp = new BaseItemData((int)ItemType.DAZZLE, 0);
                    infoList.Add(new GenInfo(itemSquares[0], dataTemp));
                }
                else {
                    bool isCrossh = false;
                    // The first square with a crossing VERTICAL run decides: 3 or 4 squares make a
                    // BOMB there in that square's colour, 5 or more a DAZZLE in its colour.
                    foreach (Square square in itemSquares) {
                        var result_vertical_single = square.FindMatchAround(FindSeparating.VERTICAL);
                        if (result_vertical_single.Count > 2 && result_vertical_single.Count < 5) {
                            isCrossh = true;
                            // 特效
                            BaseItemData dataTemp = new BaseItemData((int)ItemType.BOMB, square.MiddleItem.color);
                            infoList.Add(new GenInfo(square, dataTemp));
                            break;
                        }
                        else if (result_vertical_single.Count >= 5) {
                            isCrossh = true;
                            BaseItemData dataTemp = new BaseItemData((int)ItemType.DAZZLE, square.MiddleItem.color);
                            infoList.Add(new GenInfo(square, dataTemp));
                            break;
                        }
                    }

                    if (!isCrossh) {
                        if (itemSquares != null) {
                            // Without a crossing run, exactly four squares make STRIPE_V on the
                            // group's first square.
                            if (itemSquares.Count == 4) {
                                BaseItemData dataTemp = new BaseItemData((int)ItemType.STRIPE_V, itemSquares[0].MiddleItem.color);
                                infoList.Add(new GenInfo(itemSquares[0], dataTemp));
                            }
                        }
                    }
                }
            }

            // A group here counts as crossed when any square also has a HORIZONTAL run longer than
            // 2, and crossed groups add nothing here. Uncrossed groups of five or more make a
            // colour-0 DAZZLE and of exactly four make STRIPE_H.
            List<List<Square>> result_horizontal = GetMatch(FindSeparating.VERTICAL);
            foreach (List<Square> itemSquares in result_horizontal) {
                bool isCrossv = false;

                foreach (Square square in itemSquares) {
                    var result_horizontal_single = square.FindMatchAround(FindSeparating.HORIZONTAL);
                    if (result_horizontal_single.Count > 2) {
                        isCrossv = true;
                        break;
                    }
                }

                if (!isCrossv && itemSquares.Count >= 5) {
                    BaseItemData dataTemp = new BaseItemData((int)ItemType.DAZZLE, 0);
                    infoList.Add(new GenInfo(itemSquares[0], dataTemp));
                }
                else if (itemSquares != null) {
                    if (!isCrossv && itemSquares.Count == 4) {
                        BaseItemData dataTemp = new BaseItemData((int)ItemType.STRIPE_H, itemSquares[0].MiddleItem.color);
                        infoList.Add(new GenInfo(itemSquares[0], dataTemp));
                    }
                }
            }

            // Each destroyed group raises currentCombo by one; destruction happens after all
            // specials are planned, so every planned colour was read before the board changed.
            for (int j = 0; j < matches.Count; j++) {
                gameData.currentCombo++;
                DestroyByMatchItems(matches[j]);
            }

            // New specials replace whatever now sits in the target square's layer and play the
            // conversion animation.
            foreach (GenInfo info in infoList) {

                Item item = ItemFactory.Instance.CreateItem(info.data);
                info.target.AddItem(item);
                item.PlayAnimation("ChangeToStripe");
            }

            return (matches.Count > 0);
        }
        
        public List<List<Square>> GetMatch(FindSeparating separating = FindSeparating.NONE, int matchs = 3)
        {
            _globalMatchMap.Clear();

            List<List<Square>> result = new List<List<Square>>();
            List<Square> allSquares = GetAllSquares();
            List<Square> matchSquares = null;

            foreach (Square square in allSquares) {
                // Squares already in a found group are skipped, so each group is reported once;
                // ContainsValue scans the map, so each check grows with the number of squares
                // already grouped.
                if (_globalMatchMap.ContainsValue(square)) {
                    continue;
                }
                matchSquares = square.FindMatchAround(separating, matchs, _globalMatchMap);

                // Only groups of at least matchs squares are kept, 3 by default.
                if (matchSquares.Count >= matchs) {
                    result.Add(matchSquares);
                }
            }

            return result;
        }

        /// <summary>
        /// Decides what a completed swap does. Two MatchItems are combined by their kinds: 1+1
        /// CROSS_HORIZONTAL, 2+2 CROSS_VERTICAL, 1+2 HORIZONTAL_VERTICAL, 1+3 THREE_HORIZONTAL, 2+3
        /// THREE_VERTICAL, 3+3 FIVE_SUDOKU; any other pair goes to the normal match search. If
        /// either item is a ColorfulItem that accepts the other, its own swap effect runs instead.
        /// Each handled case costs one move and clears hints and guide.
        /// </summary>
        public void CheckSwitchType(Square beSelect, Square beSwitch)
        {
            // 两个普通方块
            MatchItem beSelectMatch = beSelect.MiddleItem as MatchItem;
            MatchItem beSwitchMatch = beSwitch.MiddleItem as MatchItem;

            ColorfulItem beSelectColorful = beSelect.MiddleItem as ColorfulItem;
            ColorfulItem beSwitchColorful = beSwitch.MiddleItem as ColorfulItem;

            EliminateType totalType = EliminateType.NONE;

            if (beSelectMatch != null && beSwitchMatch != null) {
                if (beSelectMatch.kinds == 1 && beSwitchMatch.kinds == 1) {
                    totalType = EliminateType.CROSS_HORIZONTAL;
                }
                else if (beSelectMatch.kinds == 2 && beSwitchMatch.kinds == 2) {
                    totalType = EliminateType.CROSS_VERTICAL;
                }
                else if ((beSelectMatch.kinds == 1 && beSwitchMatch.kinds == 2) || 
                         (beSelectMatch.kinds == 2 && beSwitchMatch.kinds == 1)) {
                    totalType = EliminateType.HORIZONTAL_VERTICAL;
                }
                else if ((beSelectMatch.kinds == 1 && beSwitchMatch.kinds == 3) || 
                         (beSelectMatch.kinds == 3 && beSwitchMatch.kinds == 1)) {
                    totalType = EliminateType.THREE_HORIZONTAL;
                }
                else if ((beSelectMatch.kinds == 2 && beSwitchMatch.kinds == 3) || 
                         (beSelectMatch.kinds == 3 && beSwitchMatch.kinds == 2)) {

                    totalType = EliminateType.THREE_VERTICAL;
                }
                else if (beSelectMatch.kinds == 3 && beSwitchMatch.kinds == 3) {
                    totalType = EliminateType.FIVE_SUDOKU;
                }
                else {
                    FindSwitchMatch(beSelect, beSwitch);
                    return;
                }

                if (totalType != EliminateType.NONE) {
                    // 手动停止方块移动
                    beSelect.MiddleItem.OnMoveFinished();
                    beSwitch.MiddleItem.OnMoveFinished();

                    // Both specials are swapped for plain id 0 items with the same colour and life
                    // before DestroyByMatchItems, so that call crushes plain items in those
                    // squares, and the combined effect is applied by SpecialEliminate centred on
                    // beSelect.
                    BaseItemData dataone = new BaseItemData();
                    dataone.id = 0;
                    dataone.color = beSelectMatch.color;
                    dataone.hp = beSelectMatch.life;

                    BaseItemData dataTwo = new BaseItemData();
                    dataTwo.id = 0;
                    dataTwo.color = beSwitchMatch.color;
                    dataTwo.hp = beSwitchMatch.life;

                    beSelect.AddItem(ItemFactory.Instance.CreateItem(dataone));
                    beSwitch.AddItem(ItemFactory.Instance.CreateItem(dataTwo));

                    List<Square> destroyList = new List<Square>();
                    destroyList.Add(beSelect);
                    destroyList.Add(beSwitch);

                    DestroyByMatchItems(destroyList);

                    SpecialEliminate(beSelect, totalType);

                    // One move is spent per combined swap, and the moves display is refreshed
                    // right after.
                    gameData.remainStep--;

                    AppFacade.Instance.SendMessageCommand("UPDATE_MOVES", gameData);

                    AI.Instance.ResetTips();
                    LevelGuideManager.Instance.ResetGuide();
                }
            }
            else if (beSelectColorful != null || beSwitchColorful != null) {
                // beSelect is checked first; if both items are colourful and the first accepts,
                // only its effect runs.
                if (beSelectColorful != null && beSelectColorful.CheckSwitchWithItem(beSwitch.MiddleItem)) {
                    // 手动停止方块移动
                    beSelect.MiddleItem.OnMoveFinished();
                    beSwitch.MiddleItem.OnMoveFinished();

                    beSelectColorful.SwitchWithItem(beSwitch.MiddleItem);
                    gameData.remainStep -= 1;

                    AI.Instance.ResetTips();
                    LevelGuideManager.Instance.ResetGuide();

                    AppFacade.Instance.SendMessageCommand("UPDATE_MOVES", gameData);
                }
                else if (beSwitchColorful != null && beSwitchColorful.CheckSwitchWithItem(beSelect.MiddleItem)) {
                    // 手动停止方块移动
                    beSelect.MiddleItem.OnMoveFinished();
                    beSwitch.MiddleItem.OnMoveFinished();

                    beSwitchColorful.SwitchWithItem(beSelect.MiddleItem);
                    gameData.remainStep -= 1;

                    AI.Instance.ResetTips();
                    LevelGuideManager.Instance.ResetGuide();

                    AppFacade.Instance.SendMessageCommand("UPDATE_MOVES", gameData);
                }
                else {
                    // Neither colourful item accepts the other, so the swap is judged like a
                    // normal match.
                    FindSwitchMatch(beSelect, beSwitch);
                }
            }
            else {
                FindSwitchMatch(beSelect, beSwitch);
            }
        }

        /// <summary>
        /// Finds the group around each swapped square and classifies both with CheckMatchType. If
        /// neither matches, the swap is undone in RESWITCHING. Otherwise both groups are handled,
        /// the state goes to DESTROYING, a move is spent and matchCombo counts up. Returns true on
        /// every path.
        /// </summary>
        public bool FindSwitchMatch(Square beSelect, Square beSwitch)
        {
            List<Square> resultSelect = beSelect.FindMatchAround();
            List<Square> resultSwitch = beSwitch.FindMatchAround();
            int selectMatchType = CheckMatchType(resultSelect);
            int switchMatchType = CheckMatchType(resultSwitch);

            if (selectMatchType == 0 && switchMatchType == 0) {
                // 交换回来
                GameState = GameState.RESWITCHING;
                // HandleItemReSwitch sets RESWITCHING again; the setter ignores the repeat.
                HandleItemReSwitch(beSelect, beSwitch);
            }
            else {
                // 手动停止方块移动
                beSelect.MiddleItem.OnMoveFinished();
                beSwitch.MiddleItem.OnMoveFinished();

                // Each side is handled separately, so a swap that completes two groups resolves
                // both and may create two specials.
                HandleMatchType(resultSelect, beSelect, selectMatchType);
                HandleMatchType(resultSwitch, beSwitch, switchMatchType);
                GameState = GameState.DESTROYING;

                gameData.remainStep--;

                // Cascades in HandleGameState keep counting on this value, and ResetGameData uses
                // the total to pick the praise word.
                gameData.matchCombo++;

                // The count is used unchanged here, so the first match plays sound_combo1.
                SoundMgr.Play("Sounds/sound_combo" + gameData.matchCombo);

                AI.Instance.ResetTips();
                LevelGuideManager.Instance.ResetGuide();

                AppFacade.Instance.SendMessageCommand("UPDATE_MOVES", gameData);
            }

            return true;
        }

        /// <summary>
        /// 检查消除后 特效类型 
        /// </summary>
        /// <param name="squarelist"></param>
        /// <returns>
        /// 0: 不消除
        /// 1: 直接消除
        /// 2：生成条纹（横向）
        /// 3: 生成条纹（纵向）
        /// 4：色块
        /// 5：左右横向
        /// </returns>
        public int CheckMatchType(List<Square> squarelist)
        {
            // Count decides first, shape second. Examples: 3 → 1; 4 in one row → 3, which
            // HandleMatchType turns into STRIPE_V; 4 not in one row → 2; 5 or 6 in a line → 4; an
            // L or T of 5 or 6 → 5; any group of 7 or more → 4. An empty list gives 0.
            bool intheSameRow = InTheSameRow(squarelist);
            bool intheSameCol = InTheSameCol(squarelist);

            if (squarelist.Count < 3) {
                return 0;
            }
            else if (squarelist.Count == 3) {
                return 1;
            }
            else if (squarelist.Count == 4) {
                // col
                if (intheSameRow) {
                    return 3;
                }
                else { // row
                    return 2;
                }
            }
            else {
                if (intheSameRow || intheSameCol || squarelist.Count >= 7) {
                    return 4;
                }
                else {
                    return 5;
                }
            }
        }

        public void NoMatches()
        {
            // Shows the no-matches word and lets the AI search for a new match once the word
            // finishes.
            EffectManager.Instance.PopPraiseWord(EffectName.NO_MATCHES, 0, () => {
                AI.Instance.OnFindNewMatch();
            });
        }

        /// <summary>
        /// Type 1 only destroys. Types 2 to 5 play the create sound, read the colour of the
        /// target's middle item before destroying the group, then place a new special of that
        /// colour on target: 2 STRIPE_H, 3 STRIPE_V, 4 DAZZLE, 5 BOMB. Type 0 does nothing.
        /// </summary>
        public void HandleMatchType(List<Square> squarelist, Square target, int type)
        {
            int genSpecial = -1;
            if (type == 1) {
                DestroyByMatchItems(squarelist);

            }
            else if (type == 2) {
                genSpecial = (int)ItemType.STRIPE_H;
            }
            else if (type == 3) {
                genSpecial = (int)ItemType.STRIPE_V;
            }
            else if (type == 4) {
                genSpecial = (int)ItemType.DAZZLE;
            }
            else if (type == 5) {
                genSpecial = (int)ItemType.BOMB;
            }

            if (genSpecial != -1) {
                SoundMgr.Play("Sounds/sound_create", Vector3.zero, 1.0f);
                // The colour must be cached first because destroying the group crushes the
                // target's own item too.
                int colorcache = target.MiddleItem.color;
                DestroyByMatchItems(squarelist);
                Item item = ItemFactory.Instance.CreateItem(new BaseItemData(genSpecial, colorcache));
                target.AddItem(item);
                item.PlayAnimation("ChangeToStripe");
            }
        }

        public void SetTweenFlag(bool flag)
        {
            // Public hook for code that animates outside this class, so it can hold TWEENING until
            // it is done.
            m_TweenFlag = flag;
        }

        public bool InTheSameRow(List<Square> squarelist)
        {
            // False for an empty list, true for a single square.
            if (squarelist.Count == 0) {
                return false;
            }

            Square first = squarelist[0];
            for (int i = 1; i < squarelist.Count; i++) {
                if (first.row != squarelist[i].row) {
                    return false;
                }
            }
            return true;
        }

        public bool InTheSameCol(List<Square> squarelist)
        {
            if (squarelist.Count == 0) {
                return false;
            }

            Square first = squarelist[0];
            for (int i = 1; i < squarelist.Count; i++) {
                if (first.col != squarelist[i].col) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// For every square whose middle is a MatchItem, each orthogonal neighbour outside the list
        /// gets an external crush before the square itself is crushed. A neighbour touching two
        /// listed squares is hit twice, e.g. the inner corner beside an L-shaped group. Squares
        /// with other middle items are skipped.
        /// </summary>
        public void DestroyByMatchItems(List<Square> destroyList)
        {
            if (destroyList == null) {
                return;
            }

            for (int i = 0; i < destroyList.Count; i++) {
                Square destroySquare = destroyList[i];
                MatchItem temp = destroySquare.MiddleItem as MatchItem;
                if (temp != null) {
                    List<Square> neighbors = GetNeighbors(destroySquare);
                    for (int j = 0; j < neighbors.Count; j++) {
                        Square neighbor = neighbors[j];
                        if (!destroyList.Contains(neighbor)) {
                            neighbor.OnExternalCrash(CrashType.MATCH);
                        }
                    }
                    destroySquare.OnInternalCrash(CrashType.MATCH, null);
                }
            }

            // The score message is sent once per call, even when nothing in the list was crushed.
            AppFacade.Instance.SendMessageCommand("UPDATE_SCORE", null);
        }

        /// <summary>
        /// Scans left from col (included) down to 0, then right from col + 1. Holes are skipped
        /// without stopping; a square whose middle id is 4 is included and ends that direction.
        /// Example: 9 columns, col 4 and an id-4 item at col 2 give cols 4, 3, 2 then 5 to 8.
        /// </summary>
        public List<Square> GetRowSquares(int row, int col, bool includeSelf = true)
        {
            List<Square> result = new List<Square>();
            for (int i = col; i >= 0; i--) {
                Square square = GetSquare(row, i);
                if (square != null) {
                    if (square.MiddleItem != null && square.MiddleItem.baseData.id == 4) {
                        result.Add(square);
                        break;
                    }
                    result.Add(square);
                }
            }

            for (int i = col + 1; i < data.maxCols; i++) {
                Square square = GetSquare(row, i);
                if (square != null) {
                    if (square.MiddleItem != null && square.MiddleItem.baseData.id == 4) {
                        result.Add(square);
                        break;
                    }
                    result.Add(square);
                }
            }

            // Excluding self lets callers add the centre once themselves.
            if (!includeSelf) {
                Square target = GetSquare(row, col);
                if (target != null && result.Contains(target)) {
                    result.Remove(target);
                }
            }
            return result;
        }

        /// <summary>
        /// Same scan along the column: upward from row, then downward from row + 1, with the same
        /// id-4 stop rule.
        /// </summary>
        public List<Square> GetColSquares(int row, int col, bool includeSelf = true)
        {
            List<Square> result = new List<Square>();
            for (int i = row; i >= 0; i--) {
                Square square = GetSquare(i, col);
                if (square != null) {
                    if (square.MiddleItem != null && square.MiddleItem.baseData.id == 4) {
                        result.Add(square);
                        break;
                    }
                    result.Add(square);
                }
            }

            for (int i = row + 1; i < data.maxRows; i++) {
                Square square = GetSquare(i, col);
                if (square != null) {
                    if (square.MiddleItem != null && square.MiddleItem.baseData.id == 4) {
                        result.Add(square);
                        break;
                    }
                    result.Add(square);
                }
            }

            if (!includeSelf) {
                Square target = GetSquare(row, col);
                if (target != null && result.Contains(target)) {
                    result.Remove(target);
                }
            }
            return result;
        }

        /// <summary>
        /// Block of side 2d + 1 around target, clipped at edges and holes, plus one cell beyond
        /// each side along the row and column. d = 1 covers up to 9 + 4 = 13 cells; d = 2 up to 25
        /// + 4 = 29. target must not be null.
        /// </summary>
        public List<Square> GetSudokuSquares(Square target, int d = 1)
        {
            List<Square> result = new List<Square>();

            int minRow = target.row - d;
            int maxRow = target.row + d;
            int minCol = target.col - d;
            int maxCol = target.col + d;

            for (int i = minRow; i <= maxRow; i++) {
                for (int j = minCol; j <= maxCol; j++) {
                    Square square = GetSquare(i, j);
                    if (square != null) {
                        result.Add(square);
                    }
                }
            }

            Square temp = GetSquare(target.row, target.col + d + 1);
            if (temp != null) {
                result.Add(temp);
            }
            temp = GetSquare(target.row, target.col - d - 1);
            if (temp != null) {
                result.Add(temp);
            }
            temp = GetSquare(target.row + d + 1, target.col);
            if (temp != null) {
                result.Add(temp);
            }
            temp = GetSquare(target.row - d - 1, target.col);
            if (temp != null) {
                result.Add(temp);
            }

            return result;
        }

        public void SpecialEliminate(Square target, EliminateType type, Square source = null)
        {
            // Applies one effect around target. The SINGLE and THREE variants pass
            // target.MiddleItem as the crush source, the cross and row/column variants pass null.
            switch (type) {
                case EliminateType.CROSS_HORIZONTAL: {
                        SoundMgr.Play("Sounds/sound_tool_bomb_line", Vector3.zero, 1.0f);
                        // GetCrossSquares adds the centre and both diagonals and the row is added
                        // without the centre, so each square is crushed once; diagonals and row
                        // stop at id-4 items.
                        List<Square> squarelist1 = GetCrossSquares(target.row, target.col);
                        squarelist1.AddRange(GetRowSquares(target.row, target.col, false));
                        foreach (Square square in squarelist1) {
                            square.OnInternalCrash(CrashType.STRIPE, null);
                        }

                        // Three stripe effects at 0°, 45° and 135° show the row and both
                        // diagonals.
                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(new Vector3(0, 0, 0)));
                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(new Vector3(0, 0, 45)));
                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(new Vector3(0, 0, 135)));
                        break;
                    }
                case EliminateType.CROSS_VERTICAL: {
                        SoundMgr.Play("Sounds/sound_tool_bomb_line", Vector3.zero, 1.0f);
                        List<Square> squarelist2 = GetCrossSquares(target.row, target.col);
                        // Same as CROSS_HORIZONTAL with the column instead of the row, shown at
                        // 90°, 45° and 135°.
                        squarelist2.AddRange(GetColSquares(target.row, target.col, false));
                        foreach (Square square in squarelist2) {
                            square.OnInternalCrash(CrashType.STRIPE, null);
                        }

                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(new Vector3(0, 0, 90)));
                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(new Vector3(0, 0, 45)));
                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(new Vector3(0, 0, 135)));

                        break;
                    }
                case EliminateType.HORIZONTAL_VERTICAL: {
                        SoundMgr.Play("Sounds/sound_tool_bomb_line", Vector3.zero, 1.0f);
                        // Row and column without the centre, which GetHorizontalAndVerticalSquares
                        // adds once itself.
                        List<Square> squarelist1 = GetHorizontalAndVerticalSquares(target.row, target.col);
                        foreach (Square square in squarelist1) {
                            square.OnInternalCrash(CrashType.STRIPE, null);
                        }

                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(new Vector3(0, 0, 0)));
                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(new Vector3(0, 0, 90)));
                       
                    }

                    break;
                case EliminateType.SINGLE_HORIZONTAL: {
                        // Row including the centre; no sound is played for this case.
                        List<Square> squarelist1 = GetRowSquares(target.row, target.col);
                        foreach (Square square in squarelist1) {
                            square.OnInternalCrash(CrashType.STRIPE, target.MiddleItem);
                        }

                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position);
                        break;
                    }
                case EliminateType.SINGLE_VERTICAL: {
                        List<Square> squarelist2 = GetColSquares(target.row, target.col);
                        foreach (Square square in squarelist2) {
                            square.OnInternalCrash(CrashType.STRIPE, target.MiddleItem);
                        }

                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(new Vector3(0, 0, 90)));
                        break;
                    }
                case EliminateType.THREE_HORIZONTAL: {
                        SoundMgr.Play("Sounds/sound_tool_bomb_line", Vector3.zero, 1.0f);

                        List<Square> squarelist1 = null;
                        // Rows above and below are used only when inside the grid; the centre row
                        // is always crushed.
                        if (target.row - 1 >= 0) {
                            squarelist1 = GetRowSquares(target.row - 1, target.col);
                            foreach (Square square in squarelist1) {
                                square.OnInternalCrash(CrashType.STRIPE, target.MiddleItem);
                            }
                            EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetUpPos());
                        }

                        squarelist1 = GetRowSquares(target.row, target.col);
                        foreach (Square square in squarelist1) {
                            square.OnInternalCrash(CrashType.STRIPE, target.MiddleItem);
                        }
                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position);

                        if (target.row + 1 < data.maxRows) {
                            squarelist1 = GetRowSquares(target.row + 1, target.col);
                            foreach (Square square in squarelist1) {
                                square.OnInternalCrash(CrashType.STRIPE, target.MiddleItem);
                            }
                            EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetBottomPos());
                        }

                        // The column wave fires 0.5 s later through DOTween. OnUpdate raises the
                        // tween flag while the sequence runs and OnComplete lowers it, so TWEENING
                        // cannot reach FALLING before the second wave. target.MiddleItem is read
                        // when the callback runs.
                        Sequence sequence = DOTween.Sequence();
                        sequence.AppendInterval(0.5f);
                        sequence.AppendCallback(() => {

                            SoundMgr.Play("Sounds/sound_tool_bomb_line", Vector3.zero, 1.0f);

                            List<Square> squarelist2 = null;
                            if (target.col - 1 >= 0) {
                                squarelist2 = GetColSquares(target.row, target.col - 1);
                                foreach (Square square in squarelist2) {
                                    square.OnInternalCrash(CrashType.STRIPE, target.MiddleItem);
                                }
                                EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetLeftPos(), Quaternion.Euler(0, 0, 90));
                            }

                            squarelist2 = GetColSquares(target.row, target.col);
                            foreach (Square square in squarelist2) {
                                square.OnInternalCrash(CrashType.STRIPE, target.MiddleItem);
                            }
                            EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(0, 0, 90));

                            if (target.col + 1 < data.maxCols) {
                                squarelist2 = GetColSquares(target.row, target.col + 1);
                                foreach (Square square in squarelist2) {
                                    square.OnInternalCrash(CrashType.STRIPE, target.MiddleItem);
                                }
                                EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetRightPos(), Quaternion.Euler(0, 0, 90));
                            }

                        });

                        sequence.OnUpdate(() => {
                            SetTweenFlag(true);
                        });
                        sequence.OnComplete(() => {
                            SetTweenFlag(false);
                        });
                        break;

                    }
                case EliminateType.THREE_VERTICAL: {
                        SoundMgr.Play("Sounds/sound_tool_bomb_line", Vector3.zero, 1.0f);

                        List<Square> squarelist1 = null;
                        if (target.col - 1 >= 0) {
                            squarelist1 = GetColSquares(target.row, target.col - 1);
                            foreach (Square square in squarelist1) {
                                square.OnInternalCrash(CrashType.STRIPE, target.MiddleItem);
                            }
                            EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetLeftPos(), Quaternion.Euler(0, 0, 90));
                        }

                        squarelist1 = GetColSquares(target.row, target.col);
                        foreach (Square square in squarelist1) {
                            square.OnInternalCrash(CrashType.STRIPE, target.MiddleItem);
                        }
                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(0, 0, 90));

                        if (target.col + 1 < data.maxCols) {
                            squarelist1 = GetColSquares(target.row, target.col + 1);
                            foreach (Square square in squarelist1) {
                                square.OnInternalCrash(CrashType.STRIPE, target.MiddleItem);
                            }
                            EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetRightPos(), Quaternion.Euler(0, 0, 90));
                        }

                        // Mirror of THREE_HORIZONTAL: columns now, rows after 0.5 s, with the same
                        // tween-flag hold.
                        Sequence sequence = DOTween.Sequence();
                        sequence.AppendInterval(0.5f);
                        sequence.AppendCallback(() => {
                            SoundMgr.Play("Sounds/sound_tool_bomb_line", Vector3.zero, 1.0f);

                            List<Square> squarelist2 = null;
                            if (target.row - 1 >= 0) {
                                squarelist2 = GetRowSquares(target.row - 1, target.col);
                                foreach (Square square in squarelist2) {
                                    square.OnInternalCrash(CrashType.STRIPE, target.MiddleItem);
                                }
                                EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetUpPos());
                            }

                            squarelist2 = GetRowSquares(target.row, target.col);
                            foreach (Square square in squarelist2) {
                                square.OnInternalCrash(CrashType.STRIPE, target.MiddleItem);
                            }
                            EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position);

                            if (target.row + 1 < data.maxRows) {
                                squarelist2 = GetRowSquares(target.row + 1, target.col);
                                foreach (Square square in squarelist2) {
                                    square.OnInternalCrash(CrashType.STRIPE, target.MiddleItem);
                                }
                                EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetBottomPos());
                            }
                        });

                        sequence.OnUpdate(() => {
                            SetTweenFlag(true);
                        });
                        sequence.OnComplete(() => {
                            SetTweenFlag(false);
                        });
                        break;
                    }
                case EliminateType.THREE_SUDOKU: {
                        // 3×3 block plus one cell further out on each axis, crushed with the
                        // SUDOKU type, followed by a camera shake message.
                        List<Square> squarelist = GetSudokuSquares(target);
                        foreach (Square square in squarelist) {
                            square.OnInternalCrash(CrashType.SUDOKU, target.MiddleItem);
                        }
                        EffectManager.Instance.PlayParticle(EffectName.BOMB, target.transform.position);
                        AppFacade.Instance.SendMessageCommand("CAMERA_SHAKE");
                        break;
                    }
                case EliminateType.FIVE_SUDOKU: {
                        SoundMgr.Play("Sounds/sound_tool_bomb", Vector3.zero, 1.0f);
                        SoundMgr.Play("Sounds/sound_tool_bomb", Vector3.zero, 1.0f);

                        // Same shape with d = 2: a 5×5 block plus four outer cells.
                        List<Square> squarelist = GetSudokuSquares(target, 2);
                        foreach (Square square in squarelist) {
                            square.OnInternalCrash(CrashType.SUDOKU, target.MiddleItem);
                        }
                        EffectManager.Instance.PlayParticle(EffectName.BOMB, target.transform.position);
                        AppFacade.Instance.SendMessageCommand("CAMERA_SHAKE");
                        break;
                    }
                case EliminateType.SAME_COLOR: {
                        // Needs a MatchItem on source; otherwise nothing happens and the tween
                        // flag stays down. The colour list is taken now and crushed in the effect
                        // callback, each square's neighbours getting an external crush (a
                        // neighbour of several squares is hit several times); the flag holds
                        // TWEENING until then.
                        if (source != null && source.MiddleItem is MatchItem) {
                            List<Square> squarelist = GetSquareByColor(source.MiddleItem.color);
                            m_TweenFlag = true;
                            EffectManager.Instance.PlayColorfulEffect(target, squarelist, () => {

                                foreach (Square square in squarelist) {
                                    if (square != null) {
                                        square.OnInternalCrash(CrashType.COLORFUL, source.MiddleItem);
                                        List<Square> neighbors = LevelManager.Instance.GetNeighbors(square);
                                        for (int j = 0; j < neighbors.Count; j++) {
                                            neighbors[j].OnExternalCrash(CrashType.COLORFUL);
                                        }
                                    }
                                }
                                m_TweenFlag = false;
                            });
                        }
                        break;
                    }
                case EliminateType.ALL_ITEMS: {
                        // Every square gets an internal crush with no source item.
                        List<Square> squarelist = GetAllSquares();
                        foreach (Square square in squarelist) {
                            square.OnInternalCrash(CrashType.COLORFUL, null);
                        }
                        break;
                    }
            }
        }

        private void HandleItemReSwitch(Square beSelect, Square beSwitch)
        {
            // Starts the swap back; HandleGameState returns to PLAYING once no middle item is
            // switching.
            GameState = GameState.RESWITCHING;

            beSelect.ReSwitchWith(beSwitch);
        }

        // 计算全部物品下落动画
        public void CalculateItemFall()
        {
            // Builds fall paths without moving anything; StartItemFallAnim plays them. Each outer
            // pass lets items fall one cell (or through a door) and spawns new ones, stamping the
            // pass number into FallInfo and AddPath so animation can order moves by pass; passes
            // repeat while something changed. Within a pass the grid is swept three times, right
            // to left and bottom to top.
            bool changed = true;
            int step = 0;

            newGenItem.Clear();

            while (changed) {
                changed = false;

                // 调整物品下落标志位
                List<MiddleItem> itemlist = GetAllMiddleItems();

                // busy is cleared at the start of each pass; items whose busy flag is set are
                // skipped in the sweeps below.
                for (int i = 0; i < itemlist.Count; i++) {
                    itemlist[i].busy = false;
                }

                // 掉落中的物品
                List<MiddleItem> fallingItems = new List<MiddleItem>();

                // Three sweeps per pass let an item freed by a move later in one sweep move in the
                // next sweep of the same pass.
                for (int j = 0; j < 3; j++) {
                    for (int col = data.maxCols - 1; col >= 0; col--) {
                        for (int row = data.maxRows - 1; row >= 0; row--) {
                            // 备选格子
                            Square target = GetSquare(row, col);
                            // 空格子/没有可动物品的格子
                            if (target == null || !target.HaveFallableItem() || target.MiddleItem != null && target.MiddleItem.busy) {
                                continue;
                            }

                            // 当前检测格子有下落模型
                            bool throughDoor = false;
                            Square next = null;

                            // A door's begin cell sends its item to the door's end cell instead of
                            // straight down.
                            if (doorMap[row, col] != null) {

                                if (row == 6 && col == 7) {
                                    Debug.Log("");
                                }

                                throughDoor = true;
                                RelationData doorData = doorMap[row, col];
                                next = GetSquare(doorData.endRow, doorData.endCol);
                            }
                            else {
                                next = GetBottomNeighbor(target);
                            }

                            // Straight down is preferred; sideways falls are tried only when the
                            // cell below cannot take the item or the way down is blocked.
                            if (next != null && next.CanBeFalled()
                               && target.CanBeCross(Direction.DOWN)) {
                                changed = target.FallTo(next, new FallInfo(step, next, throughDoor));
                            }
                            else {
                                // left down
                                Square sideSquare = null;
                                throughDoor = false;

                                RelationData doorData = doorMap[row, col];
                                if (doorData != null) {
                                    throughDoor = true;
                                    next = GetSquare(doorData.endRow, doorData.endCol);
                                    if (next != null) {
                                        next = GetRightNeighbor(next);
                                        if (next != null) {
                                            sideSquare = GetUpNeighbor(next);
                                        }
                                    }
                                }
                                else {
                                    next = GetRBNeighbor(target);
                                    sideSquare = GetRightNeighbor(target);
                                }

                                // A diagonal move into next is allowed only when
                                // CheckVerticalAccess says nothing can reach next from above, so
                                // columns are filled from above before items slide sideways.
                                // Down-right is tried before down-left, and at a door the landing
                                // cell sits beside the door's end cell.
                                if (next != null && next.CanBeFalled() && !CheckVerticalAccess(next)
                                    && target.CanBeCross(Direction.RIGHT_DOWN)
                                    && next.CanBeCross(Direction.LEFT_UP)) {

                                    changed = target.FallTo(next, new FallInfo(step, next, throughDoor));

                                    if (changed) {
                                        // After a diagonal move the sweep restarts at the last
                                        // column; the inner loop's row-- runs next, so scanning
                                        // resumes at row maxRows - 2 of that column.
                                        row = data.maxRows - 1;
                                        col = data.maxCols - 1;
                                    }
                                }
                                else {

                                    // right down
                                    throughDoor = false;
                                    doorData = doorMap[row, col];
                                    if (doorData != null) {
                                        throughDoor = true;
                                        next = GetSquare(doorData.endRow, doorData.endCol);
                                        if (next != null) {
                                            next = GetLeftNeighbor(next);
                                            if (next != null) {
                                                sideSquare = GetUpNeighbor(next);
                                            }
                                        }
                                    }
                                    else {
                                        next = GetLBNeighbor(target);
                                        sideSquare = GetLeftNeighbor(target);
                                    }

                                    if (next != null && next.CanBeFalled() && !CheckVerticalAccess(next)
                                        && target.CanBeCross(Direction.LEFT_DOWN)
                                        && next.CanBeCross(Direction.RIGHT_UP)) {

                                        changed = target.FallTo(next, new FallInfo(step, next, throughDoor));

                                        if (changed) {
                                            row = data.maxRows - 1;
                                            col = data.maxCols - 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Recomputed each pass for ids 11 and 13; a new one enters at a spawn cell only
                // while none is on the board.
                NeedGenExitItem1 = CheckNeedGenExitItem(11);
                NeedGenExitItem2 = CheckNeedGenExitItem(13);

                if (NeedGenExitItem1) {
                    changed = GenExitItemAtRandomGenSquare(11, step);
                }

                if (NeedGenExitItem2) {
                    changed = GenExitItemAtRandomGenSquare(13, step);
                }

                // 从生长格补充新方块下落
                for (int i = 0; i < data.genSquareList.Count; i++) {
                    GenSquareData genData = data.genSquareList[i];
                    Square square = GetSquare(genData.row, genData.col);
                    if (square == null) {
                        continue;
                    }

                    // Spawn cells that can take an item get a random one; once the round is won,
                    // ItemFactory's nativeCreator is passed instead of null.
                    if (square.CanBeFalled()) {
                        ItemRandomCreator creator = null;
                        if (m_IsWin) {
                            creator = ItemFactory.Instance.nativeCreator;
                        }

                        MiddleItem item = ItemFactory.Instance.GenRandomItem(genData, creator) as MiddleItem;
                        item.square = square;
                        square.MiddleItem = item;
                        // New items start one cell above the spawn cell and get a path that begins
                        // at it in this pass.
                        Vector3 localPos = square.transform.localPosition;
                        localPos.y += Square.SIZE;
                        item.transform.localPosition = localPos;
                        // The world position set here replaces the local offset set just above.
                        item.transform.position = square.GetUpPos();
                        item.newGen = true;
                        item.AddPath(square, step);
                        changed = true;
                    }
                }

                // The pass number rises even on the last pass, so step ends one past the final
                // stamped pass.
                step++;
            }
        }

        /// <summary>
        /// True only when a target exists for (id, colour 0), its remaining count is above zero,
        /// its configured count is above zero, and no non-destroying item with that id is on the
        /// board.
        /// </summary>
        public bool CheckNeedGenExitItem(int id)
        {
            if (data.targetList == null) {
                return false;
            }
            int index = CheckTarget(new BaseItemData(id, 0));

            if (index == -1) {
                return false;
            }

            if (gameData.targetCount[index] <= 0) {
                return false;
            }

            CollectData collectData = data.targetList[index];

            if (collectData.count > 0 && GetAllItemByID(id).Count == 0) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Picks a random spawn cell that can take an item, discarding full ones until one fits or
        /// the list is empty; returns false when none fits. The item starts one cell above the
        /// chosen cell in local space.
        /// </summary>
        public bool GenExitItemAtRandomGenSquare(int id, int step)
        {
            List<Square> all = new List<Square>();
            for (int i = 0; i < data.genSquareList.Count; i++) {
                GenSquareData genData = data.genSquareList[i];
                Square square = GetSquare(genData.row, genData.col);
                if (square != null) {
                    all.Add(square);
                }
            }

            Square genSquare = null;
            if (all.Count == 1) {
                genSquare = all[0];
            }
            else {
                genSquare = all[UnityEngine.Random.Range(0, all.Count)];
            }

            // If every cell is discarded, genSquare keeps the last one tried, which then fails the
            // check below.
            while (!genSquare.CanBeFalled() && all.Count > 0) {
                all.Remove(genSquare);
                if (all.Count > 0) {
                    genSquare = all[UnityEngine.Random.Range(0, all.Count)];
                }
            }

            if (genSquare.CanBeFalled()) {
                MiddleItem item = ItemFactory.Instance.CreateItem(new BaseItemData(id, 0)) as MiddleItem;
                item.square = genSquare;
                genSquare.MiddleItem = item;
                Vector3 localPos = genSquare.transform.localPosition;
                localPos.y += Square.SIZE;
                item.transform.localPosition = localPos;
                item.newGen = true;
                item.AddPath(genSquare, step);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Linear scan of exitList; true when target is one of its cells.
        /// </summary>
        public bool CheckOnTheExit(Square target)
        {
            if (target == null) {
                return false;
            }
            if (data.exitList != null) {
                for (int i = 0; i < data.exitList.Count; i++) {
                    OutItemData outdata = data.exitList[i];
                    if (target == GetSquare(outdata.row, outdata.col)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Walks up from target to see whether a falling item could still arrive from above. A
        /// fixed item or a cell that blocks vertical crossing ends with false; a spawn cell or a
        /// fallable item ends with true; empty or non-fallable cells are passed over, jumping from
        /// a door's end cell to its begin cell via doorMap2. Leaving the top of the grid gives
        /// false. Example: empty cells under a spawn cell give true, so CalculateItemFall will not
        /// slide an item sideways into them.
        /// </summary>
        public bool CheckVerticalAccess(Square target)
        {
            if (target == null) {
                return false;
            }
            Square current = target;
            while (current != null) {

                if (current.HaveFixedItem() || !current.CanBeCross(Direction.DOWN) || !current.CanBeCross(Direction.UP)) {
                    return false;
                }
                else if (current.MiddleItem == null && !IsGenSquare(current)) {
                    RelationData doorData = doorMap2[current.row, current.col];
                    if (doorData == null) {
                        current = GetUpNeighbor(current);
                    }
                    else {
                        current = GetSquare(doorData.beginRow, doorData.beginCol);
                    }
                }
                else if (IsGenSquare(current) || current.HaveFallableItem()) {
                    return true;
                }
                else {
                    RelationData doorData = doorMap2[current.row, current.col];
                    if (doorData == null) {
                        current = GetUpNeighbor(current);
                    }
                    else {
                        current = GetSquare(doorData.beginRow, doorData.beginCol);
                    }
                }
            }

            return false;
        }

        public bool IsGenSquare(Square target)
        {
            // Linear scan of genSquareList; false for null.
            if (target == null) {
                return false;
            }

            for (int i = 0; i < data.genSquareList.Count; i++) {
                GenSquareData genData = data.genSquareList[i];
                Square square = GetSquare(genData.row, genData.col);
                if (square == target) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the index of the first target whose id and colour both match. A target with id 0
        /// also counts items with ids 0, 15, 16 and 17 of the same colour. -1 when none matches;
        /// data.targetList must not be null.
        /// </summary>
        public int CheckTarget(BaseItemData itemData)
        {
            for (int i = 0; i < this.data.targetList.Count; i++) {
                BaseItemData targetData = this.data.targetList[i].itemData;
                if (targetData.id == itemData.id && targetData.color == itemData.color) {
                    return i;
                }
                else if (targetData.id == 0) {
                    if (itemData.id == 0 || itemData.id == 15 ||
                        itemData.id == 16 || itemData.id == 17) {
                        if (itemData.color == targetData.color) {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Starts stored paths from the bottom-right toward the top-left, so lower items begin
        /// moving before those above; only items with canFall set take part.
        /// </summary>
        public void StartItemFallAnim()
        {
            for (int col = data.maxCols - 1; col >= 0; col--) {
                for (int row = data.maxRows - 1; row >= 0; row--) {
                    Square target = GetSquare(row, col);
                    if (target != null && target.MiddleItem != null && target.MiddleItem.canFall) {
                        target.MiddleItem.FallAtPath();
                    }
                }
            }
        }

        /// <summary>
        /// Polls at each frame end until every middle item has landed, then runs action if one was
        /// given.
        /// </summary>
        private IEnumerator StartCheckAllItemsFallFinish(UnityAction action = null)
        {
            while (!IsAllItemsFallFinish()) {
                yield return new WaitForEndOfFrame();
            }

            if (action != null) {
                action();
            }
        }

        /// <summary>
        /// False while any middle item on the board is still falling; FALLING waits on this before
        /// matching.
        /// </summary>
        private bool IsAllItemsFallFinish()
        {
            lock (this) {
                List<MiddleItem> middleItems = GetAllMiddleItems();
                for (int i = 0; i < middleItems.Count; i++) {
                    if (middleItems[i].isFalling) {
                        return false;
                    }
                }
                return true;
            }
        }

        protected void OnDisable()
        {
            // Mirrors OnEnable so an inactive manager receives no crash scores.
            Square.OnSquareInterCrash.RemoveListener(OnSquareInterCrash);
            Square.OnSquareExterCrash.RemoveListener(OnSquareExterCrash);
        }

        protected void OnDestroy()
        {
            // Clears the static reference only when it points here, so a later Instance access
            // builds a new manager.
            if (_instance == this) {
                _instance = null;
            }
        }

        /// <summary>
        /// Row by row from the top-left; empty before a level is loaded, and holes are left out.
        /// </summary>
        public List<Square> GetAllSquares()
        {
            List<Square> result = new List<Square>();
            if (data == null)
            {
                return result;
            }
            for (int i = 0; i < data.maxRows; i++) {
                for (int j = 0; j < data.maxCols; j++) {
                    Square square = GetSquare(i, j);
                    if (square == null) {
                        continue;
                    }
                    result.Add(square);
                }
            }
            return result;
        }

        /// <summary>
        /// 得到目标格子所在斜向两条线
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public List<Square> GetCrossSquares(int row, int col, int type = 0)
        {
            // Centre first, then type 0 takes both diagonals, 1 only the down-right/up-left line
            // and 2 only the down-left/up-right line. Each direction stops after an id-4 item, as
            // GetRowSquares does.
            List<Square> result = new List<Square>();

            if (GetSquare(row, col) != null) {
                result.Add(GetSquare(row, col));
            }

            if (type == 0 || type == 1) {

                int i = row + 1;
                int j = col + 1;
                for (; i < data.maxRows && j < data.maxCols; i++, j++) {
                    if (GetSquare(i, j) != null) {
                        if (GetSquare(i, j).MiddleItem != null && GetSquare(i, j).MiddleItem.baseData.id == 4) {
                            result.Add(GetSquare(i, j));
                            break;
                        }
                        result.Add(GetSquare(i, j));
                    }
                }

                i = row - 1;
                j = col - 1;
                for (; i >= 0 && j >= 0; i--, j--) {
                    if (GetSquare(i, j) != null) {
                        if (GetSquare(i, j).MiddleItem != null && GetSquare(i, j).MiddleItem.baseData.id == 4) {
                            result.Add(GetSquare(i, j));
                            break;
                        }
                        result.Add(GetSquare(i, j));
                    }
                }
            }

            if (type == 0 || type == 2) {

                int i = row + 1;
                int j = col - 1;
                // On these lines the column bound is checked on the wrong side for the direction
                // of travel, so cells past the edge come back null from GetSquare and are skipped
                // until the row bound ends the loop.
                for (; i < data.maxRows && j < data.maxCols; i++, j--) {
                    if (GetSquare(i, j) != null) {
                        if (GetSquare(i, j).MiddleItem != null && GetSquare(i, j).MiddleItem.baseData.id == 4) {
                            result.Add(GetSquare(i, j));
                            break;
                        }
                        result.Add(GetSquare(i, j));
                    }
                }

                i = row - 1;
                j = col + 1;
                for (; i >= 0 && j >= 0; i--, j++) {
                    if (GetSquare(i, j) != null) {
                        if (GetSquare(i, j).MiddleItem != null && GetSquare(i, j).MiddleItem.baseData.id == 4) {
                            result.Add(GetSquare(i, j));
                            break;
                        }
                        result.Add(GetSquare(i, j));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Centre once, then its row and column without it.
        /// </summary>
        public List<Square> GetHorizontalAndVerticalSquares(int row, int col)
        {
            List<Square> result = new List<Square>();

            if (GetSquare(row, col) != null) {
                result.Add(GetSquare(row, col));
            }
            result.AddRange(GetRowSquares(row, col, false));
            result.AddRange(GetColSquares(row, col, false));

            return result;
        }

        private void Update()
        {
            // Space recomputes and replays the falls, and Q runs a global match and sets PLAYING,
            // in any state.
            if (Input.GetKeyDown(KeyCode.Space)) {
                CalculateItemFall();
                StartItemFallAnim();
            }

            if (Input.GetKeyDown(KeyCode.Q)) {
                DoGlobalMatch();
                GameState = GameState.PLAYING;
            }

            // The state machine is polled every frame after the key checks.
            HandleGameState();
        }

        /// <summary>
        /// Acts only in PLAYING and when not paused. Without a prop, a press selects a square,
        /// swaps with a neighbour of the selection or moves the selection elsewhere; holding the
        /// button and moving onto a neighbour swaps too. With a prop, a press spends it on the
        /// square pressed.
        /// </summary>
        private void HandleInput()
        {
            if (m_GameState == GameState.PLAYING && !m_IsPause) {

                if (PropManager.Instance.Type == PropType.NONE) {

                    if (Input.GetMouseButtonDown(0)) {
                        Square target = GetRaycastSquare(Input.mousePosition);
                        if (target == null || !target.Interactable) {
                            return;
                        }

                        if (_selectSquare == null) {
                            _selectSquare = target;
                            // CanSelected can refuse, and the selection is then dropped so the
                            // next press starts over.
                            if (!OnSquareSelect(_selectSquare)) {
                                ResetSelect();
                            }
                        }
                        else if (_selectSquare != target) {
                            // A press on an orthogonal neighbour swaps; a press on any other
                            // square moves the selection there.
                            if (IsNeighbor(_selectSquare, target)) {
                                HandleItemSwitch(_selectSquare, target);
                                ResetSelect();
                            }
                            else {
                                OnSquareDeSelect(_selectSquare);
                                _selectSquare = target;
                                OnSquareSelect(target);
                            }
                        }

                    }

                    // 拖动
                    if (Input.GetMouseButton(0)) {
                        Square target = GetRaycastSquare(Input.mousePosition);
                        if (target == null || !target.Interactable) {
                            return;
                        }

                        // _selectSquare is null after any swap or when nothing is selected, and
                        // IsNeighbor gives false for null, so holding on after a swap does not
                        // swap again.
                        if (IsNeighbor(_selectSquare, target)) {
                            HandleItemSwitch(_selectSquare, target);
                        }
                    }
                }
                else {
                    if (Input.GetMouseButtonDown(0)) {
                        Square target = GetRaycastSquare(Input.mousePosition);
                        if (target != null) {
                            if (PropManager.Instance.Type == PropType.HAMMER) {
                                // HasUnDestoryItem is checked before SpendProp, so a blocked
                                // square does not use up the hammer.
                                if (!target.HasUnDestoryItem() && PropManager.Instance.SpendProp(PropManager.Instance.Type)) {
                                    target.OnInternalCrash(CrashType.HAMMER, null);
                                    PropManager.Instance.SetUsingProp(PropType.NONE);
                                    SoundMgr.Play("Sounds/sound_clear_stone",Vector3.zero,1.0f);
                                }
                            }
                            else if (PropManager.Instance.Type == PropType.CROSS) {
                                // The cross prop clears the pressed square's row and column
                                // through the HORIZONTAL_VERTICAL effect.
                                if (PropManager.Instance.SpendProp(PropManager.Instance.Type)) {
                                    SpecialEliminate(target, EliminateType.HORIZONTAL_VERTICAL);
                                    PropManager.Instance.SetUsingProp(PropType.NONE);
                                }
                            }
                            else if (PropManager.Instance.Type == PropType.COLORFUL) {
                                // The colourful prop needs a middle item with IsSpecial() true;
                                // SpecialEliminate then clears squares of that item's colour.
                                if (target.MiddleItem != null && target.MiddleItem.IsSpecial() && PropManager.Instance.SpendProp(PropManager.Instance.Type)) {
                                    SoundMgr.Play("Sounds/sound_tool_same",Vector3.zero,1.0f);
                                    EffectManager.Instance.PlayParticle(new BaseItemData((int)ItemType.DAZZLE, -1), target.transform.position);
                                    SpecialEliminate(target, EliminateType.SAME_COLOR, target);
                                    PropManager.Instance.SetUsingProp(PropType.NONE);
                                }
                            }
                        }
                    }
                }
            }

        }
        private void HandleGameState()
        {
            // Polled each frame; states with no case here, such as NONE and PAUSE, wait for other
            // code to change them.
            switch (GameState) {
                case GameState.PLAYING:
                    HandleInput();
                    break;
                case GameState.DESTROYING:
                    // Swap matches are crushed in DESTROYING; the board then waits in TWEENING for
                    // animations before falling.
                    if (IsDestroyingDone()) {
                        GameState = GameState.TWEENING;
                    }
                    break;
                case GameState.FALLING:
                    if (IsAllItemsFallFinish()) {
                        if (DoGlobalMatch()) {
                            // A cascade raises matchCombo; the sound index is capped at 5, so the
                            // seventh match in a chain still plays sound_combo5.
                            gameData.matchCombo++;

                            int index = gameData.matchCombo;
                            if (index > 5) {
                                index = 5;
                            }
                            SoundMgr.Play("Sounds/sound_combo" + index);
                            GameState = GameState.DESTROYING;
                        }
                        else if (!m_IsUpdate) {

                            // The single post-move UPDATE pass runs here, before win handling, so
                            // roads shift even on the winning move.
                            m_IsUpdate = true;
                            GameState = GameState.UPDATE;

                        }
                        else if (m_IsWin) {
                            // Final phase after a win: NONE stops this poll, every DAZZLE square
                            // is put at the front and stripes and bombs follow, counting only
                            // squares without a cover item.
                            GameState = GameState.NONE;

                            List<Item> remainItemList = new List<Item>();
                            remainItemList.AddRange(GetAllItemByID((int)ItemType.DAZZLE));
                            List<Item> destroyItems = new List<Item>();
                            destroyItems.AddRange(GetAllItemByID((int)ItemType.STRIPE_H));
                            destroyItems.AddRange(GetAllItemByID((int)ItemType.STRIPE_V));
                            destroyItems.AddRange(GetAllItemByID((int)ItemType.BOMB));

                            List<Square> destroySquares = new List<Square>();

                            for (int i = 0; i < destroyItems.Count; i++) {
                                if (destroyItems[i] != null &&
                                    destroyItems[i].square != null &&
                                    destroyItems[i].square.CoverItem == null) {
                                    destroySquares.Add(destroyItems[i].square);
                                }
                            }

                            for (int i = 0; i < remainItemList.Count; i++) {
                                Item remainItem = remainItemList[i];
                                if (remainItem != null && !remainItem.destroying && remainItem.square != null && remainItem.square.CoverItem == null) {
                                    destroySquares.Insert(0, remainItem.square);
                                }
                            }

                            // Only the first square whose middle item is not yet destroying is
                            // crushed per call; a DAZZLE gets a random match item as its source,
                            // or null when there is none.
                            if (destroySquares.Count > 0) {
                                for (int i = 0; i < destroySquares.Count; i++) {
                                    Square destroySquare = destroySquares[i];
                                    if (destroySquare != null && destroySquare.MiddleItem != null && !destroySquare.MiddleItem.destroying) {
                                        if (destroySquare.MiddleItem.baseData.id == (int)ItemType.DAZZLE) {
                                            List<Item> items = GetAllMatchItem();
                                            int random = UnityEngine.Random.Range(0, items.Count);
                                            destroySquare.OnInternalCrash(CrashType.NONE, items.Count > 0 ? items[random] : null);
                                        }
                                        else {
                                            destroySquare.OnInternalCrash(CrashType.NONE, null);
                                        }
                                        break;
                                    }
                                }
                            }
                            else {
                                // With no specials left, the closing word plays and the win page
                                // follows a second later.
                                StartCoroutine(OnFinallyWord());
                            }
                        }
                        else {
                            // The board settled with no match, no pending UPDATE and no win, so
                            // control goes back to the player.
                            GameState = GameState.PLAYING;
                        }
                    }
                    break;
                case GameState.SWITCHING:
                    // SWITCHING is left only by code outside this poll, such as FindSwitchMatch.
                    if (IsSwitchingDone()) {
                    }
                    break;
                case GameState.RESWITCHING:
                    // The undone swap must finish animating before input is accepted again.
                    if (IsSwitchingDone()) {
                        GameState = GameState.PLAYING;
                    }
                    break;
                case GameState.TWEENING:
                    // Needs the tween flag down, every item's tween done and no item destroying.
                    if (IsTweeningDone() && IsDestroyingDone()) {
                        GameState = GameState.FALLING;
                    }
                    break;
                case GameState.UPDATE:
                    // Turns the one-frame UPDATE into TWEENING so shifted items settle and fall.
                    GameState = GameState.TWEENING;
                    break;
            }
        }

        IEnumerator OnFinallyWord()
        {
            // Plays the last praise sound, waits one second, then runs OnGameWin.
            SoundMgr.Play("Sounds/word/word_good5");
            yield return new WaitForSeconds(1);
            OnGameWin();
        }

        private Square GetRaycastSquare(Vector2 position)
        {
            // Converts the screen point with the main camera and takes the 2D collider found at
            // that point; null when nothing is hit or the hit object has no Square.
            Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(position));
            if (hit == null) {
                return null;
            }
            return hit.gameObject.GetComponent<Square>();
        }

        public bool OnSquareSelect(Square target) {
            if (target == null) {
                return false;
            }

            // Returns false without selecting when the square refuses selection, and the caller
            // then resets the selection.
            if (target.CanSelected()) {
                SoundMgr.Play("Sounds/sound_switch", Vector3.zero, 1.0f);
                target.OnSelected();
                selectFrame.gameObject.SetActive(true);
                selectFrame.transform.position = target.transform.position;
                return true;
            }

            return false;
        }

        public void OnSquareDeSelect(Square target)
        {
            if (target == null) {
                return;
            }

            // Null squares are ignored; the selection frame is left as it is.
            target.OnDeSelected();
        }

        private void OnItemInterCrush(Item item, CrashType type)
        {
            // Uses the dictionary indexer, so the item's id must be present in Data.ItemInfos.
            int score = Data.ItemInfos[item.baseData.id].score;
            gameData.totalScore += score;
            EffectManager.Instance.PopText(score.ToString(), item.transform.position);
        }

        private void OnItemExterCrush(Item item, CrashType type)
        {
            int score = Data.ItemInfos[item.baseData.id].score;
            gameData.totalScore += score;
            EffectManager.Instance.PopText(score.ToString(), item.transform.position);
        }

        private void OnSquareInterCrash(Square square, int score, CrashType type)
        {
            // Subscribed in OnEnable; adds the score the square reports, shows it over the square
            // and notifies the UI.
            gameData.totalScore += score;
            EffectManager.Instance.PopText(score.ToString(), square.transform.position);
            AppFacade.Instance.SendMessageCommand("UPDATE_SCORE");
        }

        private void OnSquareExterCrash(Square square, int score, CrashType type)
        {
            // Same handling for crushes that came from a neighbouring square.
            gameData.totalScore += score;
            EffectManager.Instance.PopText(score.ToString(), square.transform.position);
            AppFacade.Instance.SendMessageCommand("UPDATE_SCORE");
        }

        /// <summary>
        /// Assigned in Awake from Resources, except itemPrefab, so values set in the inspector are
        /// replaced.
        /// </summary>
        public GameObject squarePrefab;
        public GameObject itemPrefab;
        public GameObject cellMaskPrefab;
        public GameObject interBarPrefab;
        public GameObject outerBarPrefab;
        public GameObject doorPrefab;
        public GameObject exitPrefab;

        /// <summary>
        /// Parent for door effects, found in Awake.
        /// </summary>
        private Transform m_ObjsRoot;

        /// <summary>
        /// Created in Awake and cleared at the start of every CalculateItemFall.
        /// </summary>
        private List<List<MiddleItem>> newGenItem;

        /// <summary>
        /// Set in every fall pass from CheckNeedGenExitItem for ids 11 and 13.
        /// </summary>
        public bool NeedGenExitItem1 = false;
        public bool NeedGenExitItem2 = false;

        /// <summary>
        /// Filled in Awake from the layer named Square.
        /// </summary>
        private LayerMask m_SquareLayer;
    }
}
