using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FruitGarden;
using LuaFramework;
using UnityEngine;
using Xunit;

namespace FruitGarden.Tests
{
    public class BoosterPauseSdkTests
    {
        const string N = "UIRoot/Canvas/NormalRoot/", Play = N + "GamePlayPage/", Banner = Play + "Banner/Button-", Pause = N + "GamePausePage/Frame/Buttons/Button-";

        /// <summary>Starts level 2 (no guide) with these coins and booster counts.</summary>
        static Game Level2(int coins = 500, int hammer = 3, int cross = 3, int colorful = 3)
        {
            Game game = new Game();
            UnityEngine.Random.InitState(5);
            PlayerPrefs.SetInt(InitScript.CURRENT_LEVEL, 2);
            PlayerPrefs.SetInt(InitScript.COINS, coins);
            PlayerPrefs.SetInt("HAMMERcount", hammer);
            PlayerPrefs.SetInt("CROSScount", cross);
            PlayerPrefs.SetInt("COLORFULcount", colorful);
            game.Run("wait 2", "click " + N + "HomePage/Button-play", "click " + N + "LevelPage/Scroll View/Viewport/Content/Group1/Level",
                "click " + N + "GameLevelPage/LevelRoot/Scroll View/Viewport/Content/LevelPage1/level_2", "click " + N + "GiftPage/Frame/Button-Close", "wait 4");
            Assert.Equal(GameState.PLAYING, LevelManager.Instance.GameState);
            return game;
        }

        static string Tap(Square s)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(s.transform.position);
            return FormattableString.Invariant($"tap {p.x} {p.y}");
        }

        static bool Shown(string path) => GameObject.Find(path) != null;

        static void Sdk(int id, int value) => typeof(SDKManager).GetMethod("OnSDKMessage", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(AppFacade.Instance.GetManager<SDKManager>("SDKManager"), new object[] { "{\"ID\":" + id + ",\"intValue\":" + value + "}" });

        static void Settle(Game game)
        {
            for (int i = 0; i < 10 && LevelManager.Instance.GameState != GameState.PLAYING; i++) game.Run("wait 1");
        }

        static int Color(Square s) => s.MiddleItem.baseData.color;

        /// <summary>A neighbour swap that makes a line of three (checked on the colours only).</summary>
        static Square[] FindMove()
        {
            LevelManager lm = LevelManager.Instance;
            int rows = lm.data.maxRows, cols = lm.data.maxCols;
            int[,] c = new int[rows, cols];
            for (int r = 0; r < rows; r++)
                for (int k = 0; k < cols; k++)
                    c[r, k] = lm.GetSquare(r, k).MiddleItem.baseData.id == 0 ? Color(lm.GetSquare(r, k)) : -1 - r * cols - k;
            bool Line(int r, int k)
            {
                int h = 1, v = 1;
                for (int i = k - 1; i >= 0 && c[r, i] == c[r, k]; i--) h++;
                for (int i = k + 1; i < cols && c[r, i] == c[r, k]; i++) h++;
                for (int i = r - 1; i >= 0 && c[i, k] == c[r, k]; i--) v++;
                for (int i = r + 1; i < rows && c[i, k] == c[r, k]; i++) v++;
                return h >= 3 || v >= 3;
            }
            for (int r = 0; r < rows; r++)
                for (int k = 0; k < cols; k++)
                    foreach ((int r2, int k2) in new[] { (r, k + 1), (r + 1, k) })
                    {
                        if (r2 >= rows || k2 >= cols) continue;
                        (c[r, k], c[r2, k2]) = (c[r2, k2], c[r, k]);
                        bool ok = Line(r, k) || Line(r2, k2);
                        (c[r, k], c[r2, k2]) = (c[r2, k2], c[r, k]);
                        if (ok) return new[] { lm.GetSquare(r, k), lm.GetSquare(r2, k2) };
                    }
            return null;
        }

        [Fact]
        public void BoostersArmUseAndDisarm()
        {
            using Game game = Level2();
            LevelManager lm = LevelManager.Instance;
            game.Run("click " + Banner + "hammer");
            Assert.True(Shown(Play + "Button-hammer") && Shown(Play + "MaskPanel"));
            game.Run("click " + Play + "Button-hammer");
            Assert.True(Shown(Banner + "hammer") && !Shown(Play + "MaskPanel"));
            Assert.Equal(PropType.NONE, PropManager.Instance.Type);

            MiddleItem hit = lm.GetSquare(3, 3).MiddleItem;
            Assert.Contains("button " + Banner + "hammer: 2", game.Run("click " + Banner + "hammer", Tap(lm.GetSquare(3, 3)), "wait 3", "show"));
            Assert.True(hit == null);

            Settle(game);
            List<MiddleItem> cross = Enumerable.Range(0, 8).SelectMany(i => new[] { lm.GetSquare(2, i).MiddleItem, lm.GetSquare(i, 5).MiddleItem }).ToList();
            Assert.Contains("button " + Banner + "cross: 2", game.Run("click " + Banner + "cross", Tap(lm.GetSquare(2, 5)), "wait 4", "show"));
            Assert.All(cross, m => Assert.True(m == null));

            Settle(game);
            Square fruit = lm.GetAllSquares().Last(s => s.MiddleItem.baseData.id == 0);
            int color = Color(fruit);
            List<MiddleItem> same = lm.GetAllSquares().Where(s => s.MiddleItem.baseData.id == 0 && Color(s) == color).Select(s => s.MiddleItem).ToList();
            List<MiddleItem> other = lm.GetAllSquares().Select(s => s.MiddleItem).Except(same).ToList();
            game.Run("click " + Banner + "colorful", Tap(fruit), "wait 1.7");
            Assert.All(same, m => Assert.True(m == null || m.destroying));
            Assert.All(other, m => Assert.False(m == null || m.destroying));
            Assert.Contains("button " + Banner + "colorful: 2", game.Run("wait 4", "show"));
            Assert.Equal(2, PlayerPrefs.GetInt("COLORFULcount", 0));
            Assert.Equal(22, lm.gameData.remainStep);
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void WithNoBoosterBuyThreeForCoinsAndSeeThem()
        {
            using Game game = Level2(hammer: 0);
            string screen = game.Run("click " + Banner + "hammer", "wait 1", "show");
            Assert.Contains("page BuyPropsPage", screen);
            Assert.Contains("Button-Buy: 300", screen);
            Assert.True(LevelManager.Instance.IsPause() && Shown(N + "BuyPropsPage/Frame/Content/hammer") && !Shown(N + "BuyPropsPage/Frame/Content/cross"));
            Assert.False(Shown(N + "BuyPropsPage/Frame/Button-Free"));

            game.Run("click " + N + "BuyPropsPage/Frame/Button-Buy", "wait 1");
            Assert.Equal(200, InitScript.GetCoinsCount());
            Assert.Equal(3, PropManager.Instance.GetPropCount(PropType.HAMMER));
            Assert.True(Shown("UIRoot/Canvas/PopupRoot/GetPropPage/PropRoot/hammer") && !Shown("UIRoot/Canvas/PopupRoot/GetPropPage/PropRoot/cross"));

            screen = game.Run("click UIRoot/Canvas/PopupRoot/GetPropPage/trigger", "click " + N + "BuyPropsPage/Frame/Button-close", "wait 1", "show");
            Assert.DoesNotContain("GetPropPage", screen);
            Assert.DoesNotContain("BuyPropsPage", screen);
            Assert.Contains("button " + Banner + "hammer: 3", screen);
            Assert.False(LevelManager.Instance.IsPause());
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void TooFewCoinsSpendsNothing()
        {
            using Game game = Level2(coins: 599, colorful: 0);
            string screen = game.Run("click " + Banner + "colorful", "wait 1", "click " + N + "BuyPropsPage/Frame/Button-Buy", "wait 1", "show");
            Assert.Contains("Button-Buy: 570", screen);
            Assert.DoesNotContain("GetPropPage", screen);
            Assert.Equal(599, InitScript.GetCoinsCount());
            Assert.Equal(0, PropManager.Instance.GetPropCount(PropType.COLORFUL));
        }

        [Fact]
        public void PauseContinueRetryMenu()
        {
            using Game game = Level2();
            LevelManager lm = LevelManager.Instance;
            game.Run("click " + Banner + "cross", "click " + Play + "ScoreBoard/Button-Pause");
            Assert.False(Shown(N + "GamePausePage"));
            game.Run("click " + Play + "Button-cross", "click " + Play + "ScoreBoard/Button-Pause", "wait 1");
            Assert.True(Shown(N + "GamePausePage") && lm.IsPause());
            Square[] move = FindMove();
            game.Run(Tap(move[0]), Tap(move[1]), "wait 2");
            Assert.Equal(22, lm.gameData.remainStep);

            game.Run("click " + Pause + "Restart", "wait 1");
            Assert.False(Shown(N + "GamePausePage") || lm.IsPause());
            game.Run(Tap(move[0]), Tap(move[1]), "wait 3");
            Assert.Equal(21, lm.gameData.remainStep);

            Assert.Contains("page GiftPage", game.Run("click " + Play + "ScoreBoard/Button-Pause", "wait 1", "click " + Pause + "Retry", "wait 1", "show"));
            game.Run("click " + N + "GiftPage/Frame/Button-Close", "wait 4");
            Assert.Equal(22, lm.gameData.remainStep);

            string screen = game.Run("click " + Play + "ScoreBoard/Button-Pause", "wait 1", "click " + Pause + "Menu", "wait 1", "show");
            Assert.Contains("page GameLevelPage", screen);
            Assert.DoesNotContain("GamePlayPage", screen);
            Assert.DoesNotContain("sprite fruit", screen);
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void BackKeyPausesResumesAndGoesBack()
        {
            using Game game = Level2();
            Assert.Contains("page GamePausePage", game.Run("key Escape", "wait 1", "show"));
            Assert.True(LevelManager.Instance.IsPause());
            Assert.DoesNotContain("GamePausePage", game.Run("key Escape", "wait 1", "show"));
            Assert.False(LevelManager.Instance.IsPause());
            game.Run("key Escape", "wait 1", "click " + Pause + "Menu", "wait 1");
            Assert.Contains("page LevelPage", game.Run("key Escape", "wait 1", "show"));
            Assert.Contains("page HomePage", game.Run("key Escape", "wait 1", "show"));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void SdkRewardAddsCoinsAndShowsThem()
        {
            using Game game = new Game();
            game.Run("wait 2");
            Sdk(20, 250);
            Assert.Equal(AppConst.CoinCount + 250, InitScript.GetCoinsCount());
            Assert.True(Shown("UIRoot/Canvas/PopupRoot/GetPropPage/CoinsRoot") && !Shown("UIRoot/Canvas/PopupRoot/GetPropPage/PropRoot"));
            Assert.Contains("text CoinsRoot/coins/Text: 250", game.Run("show"));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void SdkAvailabilityMessagesSetTheAdFlags()
        {
            using Game game = new Game();
            game.Run("wait 2");
            Assert.False(ADState.hasNative || ADState.hasVideo || ADState.hasInterstitialGift || ADState.hasMore || ADState.hasOffer);
            Func<bool>[] flags = { () => ADState.hasNative, () => ADState.hasVideo, () => ADState.hasInterstitialGift, () => ADState.hasMore, () => ADState.hasOffer };
            int[] ids = { 24, 26, 27, 31, 32 };
            for (int i = 0; i < ids.Length; i++)
            {
                Sdk(ids[i], 1);
                Assert.True(flags[i]());
                Assert.Equal(1, flags.Count(f => f()));
                Sdk(ids[i], 0);
                Assert.False(flags[i]());
            }
        }

        [Fact]
        public void OutOfMovesShowsFreePageOnlyWithVideoAndContinueGivesFive()
        {
            using Game game = Level2();
            LevelManager lm = LevelManager.Instance;
            try
            {
                Sdk(26, 1);
                lm.gameData.remainStep = 1;
                Square[] move = FindMove();
                string screen = game.Run(Tap(move[0]), Tap(move[1]), "wait 6", "show");
                Assert.Contains("page GameFreePage", screen);
                Assert.DoesNotContain("GameFailedPage", screen);
                game.Run("click " + N + "GameFreePage/Frame/Button-Free", "wait 1");
                Assert.False(Shown(N + "GameFreePage"));
                Assert.Equal(5, lm.gameData.remainStep);
                Assert.Equal(GameState.PLAYING, lm.GameState);

                Sdk(26, 0);
                lm.gameData.remainStep = 1;
                move = FindMove();
                screen = game.Run(Tap(move[0]), Tap(move[1]), "wait 6", "show");
                Assert.Contains("page GameFailedPage", screen);
                Assert.DoesNotContain("GameFreePage", screen);
                Assert.Equal(0, game.Errors);
            }
            finally
            {
                Sdk(26, 0);
            }
        }
    }
}
