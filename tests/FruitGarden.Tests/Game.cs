/*
 * Runs one game through the host Player, which executes text commands such as wait, click, tap and
 * show and writes their output into a buffer. Each game keeps its PlayerPrefs in a temp JSON file
 * of its own, which Dispose deletes. Start clicks from the home page into a level, and Settle
 * polls until the board is playable, so tests can then swap, tap and read the HUD. Line and
 * HasLine predict threes from square colours alone, and Sdk delivers SDK messages by reflection.
 * Games share LevelManager.Instance, AppFacade and Engine counters, which is why tests run one at
 * a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using FruitGarden.Host;
using LuaFramework;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FruitGarden.Tests
{
    /// <summary>
    /// 一局新游戏（空的或给定的 PlayerPrefs 文件），通过 host 的 Player 操作
    /// </summary>
    public sealed class Game : IDisposable
    {
        public const string UI = "UIRoot/Canvas/NormalRoot/", Groups = UI + "LevelPage/Scroll View/Viewport/Content/";

        /// <summary>
        /// A new file name for each Game, so no two games share saved progress unless a path is
        /// passed in.
        /// </summary>
        public readonly string Prefs = Path.Combine(Path.GetTempPath(), "fruitgarden-" + Guid.NewGuid() + ".json");
        private readonly StringWriter output = new StringWriter();
        private readonly Player player;
        private readonly int errors = Engine.Errors;
        /// <summary>
        /// Ids of SDK messages sent through Sdk; Dispose sends each again with value 0.
        /// </summary>
        private readonly List<int> ads = new List<int>();

        public Game(string prefs = null)
        {
            Prefs = prefs ?? Prefs;
            player = new Player(output, Prefs);
        }

        /// <summary>开局以来游戏记下的错误</summary>
        public int Errors => Engine.Errors - errors;

        public static LevelManager LM => LevelManager.Instance;

        /// <summary>执行命令，返回它们的输出</summary>
        public string Run(params string[] commands)
        {
            // Cleared first so the returned text holds only the output of these commands.
            output.GetStringBuilder().Clear();
            foreach (string command in commands)
            {
                player.Execute(command);
            }
            return output.ToString();
        }

        /// <summary>从主页点进第一组的第 level 关（进度设为 level；给了 change 就改这一关的数据），关掉礼包，等到可以操作</summary>
        public Game Start(int level, int seed = 5, Action<LevelData> change = null)
        {
            UnityEngine.Random.InitState(seed);
            PlayerPrefs.SetInt(InitScript.CURRENT_LEVEL, level);
            Run("wait 1", "click " + UI + "HomePage/Button-play", "click " + Groups + "Group1/Level", "click " + Level(level));
            if (change != null)
            {
                // Levels/<level> is parsed afresh and its level field is set before change edits
                // it. The message then reaches every view registered for READY_START_GAME, after
                // the menu start above.
                LevelData data = JsonConvert.DeserializeObject<LevelData>(Resources.Load<TextAsset>("Levels/" + level).text);
                data.level = level;
                change(data);
                AppFacade.Instance.SendMessageCommand("READY_START_GAME", new LevelInfo(level, data));
            }
            Run("click " + UI + "GiftPage/Frame/Button-Close");
            Settle();
            return this;
        }

        public static Game Play(int level, int seed = 5) => new Game().Start(level, seed);

        /// <summary>
        /// Sixteen levels per page: level 20 gives page (19 / 16) + 1 = 2 and button (19 % 16) + 1
        /// = 4, that is LevelPage2/level_4.
        /// </summary>
        public static string Level(int level) => UI + "GameLevelPage/LevelRoot/Scroll View/Viewport/Content/LevelPage" + ((level - 1) / 16 + 1) + "/level_" + ((level - 1) % 16 + 1);

        public void Until(Func<bool> done)
        {
            // Polls at most 200 times at 0.25 seconds of game time each, 50 seconds in all, then
            // asserts so that a board that never settles fails the test.
            for (int i = 0; i < 200 && !done(); i++)
            {
                Run("wait 0.25");
            }
            Assert.True(done());
        }

        /// <summary>等到礼包和目标界面都关了、棋盘停下</summary>
        public void Settle() => Until(() => (LM.GameState == GameState.PLAYING || LM.GameState == GameState.OVER) && !Regex.IsMatch(Run("show"), "page (Gift|Target)Page"));

        public static Square Sq(int r, int c) => LM.GetSquare(r, c);

        /// <summary>格子在屏幕上的位置，和 show 写的一样："X,Y"</summary>
        public static string Pos(int r, int c)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(Sq(r, c).transform.position);
            // Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
            return Math.Round(p.x) + "," + Math.Round(p.y);
        }

        public static string At(int r, int c) => Pos(r, c).Replace(',', ' ');

        public static string Tap(int r, int c) => "tap " + At(r, c);

        /// <summary>先后点两格，等棋盘停下</summary>
        public void Swap(int r1, int c1, int r2, int c2)
        {
            Run(Tap(r1, c1), Tap(r2, c2), "wait 0.5");
            Settle();
        }

        public void Swap((int, int)[] move) => Swap(move[0].Item1, move[0].Item2, move[1].Item1, move[1].Item2);

        public static Item Put(int r, int c, int id, int color)
        {
            // Id 0 with a colour gives a plain fruit, which Paint relies on.
            Item item = ItemFactory.Instance.CreateItem(new BaseItemData(id, color));
            Sq(r, c).AddItem(item);
            return item;
        }

        /// <summary>整个棋盘放上这些颜色的普通水果</summary>
        public static void Paint(Func<int, int, int> color)
        {
            foreach (Square s in LM.GetAllSquares())
            {
                Put(s.row, s.col, 0, color(s.row, s.col));
            }
        }

        /// <summary>show 里这一行冒号后的内容</summary>
        public string Hud(string name) => Run("show").Split('\n').First(l => l.Contains(name + ":")).Split(": ")[1];

        /// <summary>没被盖住的普通水果的颜色；别的格子各不相同</summary>
        static int Color((int r, int c) at) => Sq(at.r, at.c) is Square s && s.MiddleItem is MatchItem m && m.baseData.id == 0 && !m.destroying && s.CoverItem == null ? m.color : -1000 - at.r * 100 - at.c;

        /// <summary>交换 a、b 后 at 在不在三连里</summary>
        static bool Line((int r, int c) at, (int, int) a, (int, int) b)
        {
            // Color returns a plain, uncovered, live fruit's colour and gives any other square
            // -1000 - 100*row - col, so (2,3) gives -1203. That keeps other squares from matching
            // each other or a colour of 0 or more. Here a and b each read the other's square, as
            // if swapped.
            Func<int, int, int> color = (y, x) => Color((y, x) == a ? b : (y, x) == b ? a : (y, x));
            // For each direction, right (0,1) and down (1,0), k runs from -2 to 0 and tests the
            // cells at offsets k, k+1 and k+2 from at. This covers every three-long run that
            // includes at.
            return new[] { (0, 1), (1, 0) }.Any(d => Enumerable.Range(-2, 3).Any(k => Enumerable.Range(k, 3).All(i => color(at.r + d.Item1 * i, at.c + d.Item2 * i) == color(at.r, at.c))));
        }

        /// <summary>两个相邻普通水果的交换，能连成三个；没有则 null</summary>
        public static (int, int)[] FindMove() => LM.GetAllSquares().SelectMany(s => new[] { (s.row, s.col + 1), (s.row + 1, s.col) }.Select(n => new[] { (s.row, s.col), n }))
            .FirstOrDefault(m => Color(m[0]) >= 0 && Color(m[1]) >= 0 && (Line(m[0], m[0], m[1]) || Line(m[1], m[0], m[1])));

        /// <summary>
        /// Passing (-1,-1) for both swap ends swaps nothing, so this asks whether the board already
        /// holds a three.
        /// </summary>
        public static bool HasLine() => LM.GetAllSquares().Any(s => Line((s.row, s.col), (-1, -1), (-1, -1)));

        /// <summary>安卓发来的 SDK 消息（UnitySendMessage 调 OnSDKMessage）；打开的广告标志在局末关掉</summary>
        public void Sdk(int id, int value)
        {
            ads.Add(id);
            // Builds {"ID":id,"intValue":value} and calls the private OnSDKMessage on the
            // SDKManager registered with AppFacade.
            typeof(SDKManager).GetMethod("OnSDKMessage", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(AppFacade.Instance.GetManager<SDKManager>("SDKManager"), new object[] { "{\"ID\":" + id + ",\"intValue\":" + value + "}" });
        }

        public void Dispose()
        {
            // ToList copies the ids first, because Sdk adds to ads inside the loop and that would
            // break an open enumeration. Id 20 is not sent again.
            foreach (int id in ads.Where(id => id != 20).ToList())
            {
                Sdk(id, 0);
            }
            File.Delete(Prefs);
        }
    }
}
