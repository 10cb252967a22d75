using System.Linq;
using FruitGarden;
using LuaFramework;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace FruitGarden.Tests
{
    public class BoardElementTests
    {
        private readonly ITestOutputHelper log;
        public BoardElementTests(ITestOutputHelper log) { this.log = log; }

        static string Dump()
        {
            LevelManager lm = LevelManager.Instance;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int r = 0; r < lm.data.maxRows; r++)
            {
                for (int c = 0; c < lm.data.maxCols; c++)
                {
                    Square s = lm.GetSquare(r, c);
                    sb.Append(s == null ? "  --   " : (s.BottomItem != null ? "_" : " ") + (s.MiddleItem == null ? "..." : s.MiddleItem.baseData.id + ":" + s.MiddleItem.color) + (s.CoverItem != null ? "^" : " ") + " ");
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }

        [Fact]
        public void Scratch()
        {
            using Game game = new Game();
            game.Run("wait 1");
            UnityEngine.Random.InitState(1);
            AppFacade.Instance.SendMessageCommand("StartGame", 3);
            log.WriteLine(game.Run("wait 1", "click UIRoot/Canvas/NormalRoot/GiftPage/Frame/Button-Close", "wait 8", "show"));
            log.WriteLine(Dump() + " " + LevelManager.Instance.GameState + " errors " + game.Errors);
            log.WriteLine(string.Join("\n", game.Run("show").Split('\n').Where(l => !l.StartsWith("sprite"))));
        }
    }
}
