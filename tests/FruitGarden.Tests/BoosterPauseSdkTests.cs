/*
 * Plays level 2 with seed 5 and drives the booster banner, the buy page, the pause page and
 * injected SDK messages through UI paths. It then checks the show output, board items, saved
 * counts in PlayerPrefs, coins and remaining moves. A fresh save starts with AppConst.CoinCount
 * coins, which the coin numbers below build on.
 */
using System.Collections.Generic;
using System.Linq;
using LuaFramework;
using UnityEngine;
using Xunit;
using static FruitGarden.Tests.Game;

namespace FruitGarden.Tests
{
    /// <summary>
    /// 道具、暂停、SDK 消息
    /// </summary>
    public class BoosterPauseSdkTests
    {
        /// <summary>
        /// Paths are built from Game.UI; for example, Banner + "hammer" is
        /// UIRoot/Canvas/NormalRoot/GamePlayPage/Banner/Button-hammer.
        /// </summary>
        const string Page = UI + "GamePlayPage/", Banner = Page + "Banner/Button-", Buy = UI + "BuyPropsPage/Frame/", Paused = UI + "GamePausePage/Frame/Buttons/Button-";

        [Fact]
        public void Boosters()
        {
            using Game game = Play(2);
            // Selecting the hammer replaces the banner button with a cancel button on the page and
            // shows a mask; clicking that button undoes both.
            string screen = game.Run("click " + Banner + "hammer", "show");
            Assert.Contains("button " + Page + "Button-hammer", screen);
            Assert.Contains("image MaskPanel: mask", screen);
            screen = game.Run("click " + Page + "Button-hammer", "show");
            Assert.Contains("button " + Banner + "hammer", screen);
            Assert.DoesNotContain("MaskPanel", screen);

            MiddleItem hit = Sq(3, 3).MiddleItem;
            // Using the hammer on (3,3) removes the item there and leaves a count of 2 on the
            // banner button.
            Assert.Contains("button " + Banner + "hammer: 2", game.Run("click " + Banner + "hammer", Tap(3, 3), "wait 3", "show"));
            Assert.True(hit == null);

            game.Settle();
            // These are all items in row 2 and in column 5 across the eight rows and columns; the
            // cross tapped where they meet at (2,5) must clear every one.
            List<MiddleItem> cross = Enumerable.Range(0, 8).SelectMany(i => new[] { Sq(2, i).MiddleItem, Sq(i, 5).MiddleItem }).ToList();
            Assert.Contains("button " + Banner + "cross: 2", game.Run("click " + Banner + "cross", Tap(2, 5), "wait 4", "show"));
            Assert.All(cross, m => Assert.True(m == null));

            game.Settle();
            // The colorful booster on a plain fruit must remove every plain fruit of the same
            // colour and nothing else. This is checked after 1.7 seconds, while some may still be
            // destroying.
            Square fruit = LM.GetAllSquares().Last(s => s.MiddleItem.baseData.id == 0);
            List<MiddleItem> same = LM.GetAllMiddleItems().Where(m => m.baseData.id == 0 && m.color == fruit.MiddleItem.color).ToList();
            List<MiddleItem> other = LM.GetAllMiddleItems().Except(same).ToList();
            game.Run("click " + Banner + "colorful", Tap(fruit.row, fruit.col), "wait 1.7");
            Assert.All(same, m => Assert.True(m == null || m.destroying));
            Assert.All(other, m => Assert.False(m == null || m.destroying));
            Assert.Contains("button " + Banner + "colorful: 2", game.Run("wait 4", "show"));
            Assert.Equal(2, PlayerPrefs.GetInt(PropType.COLORFUL + "count"));
            // Level 2 starts with 22 moves, as the pause test shows, so the three booster uses
            // cost no moves.
            Assert.Equal("22", game.Hud("MoveText"));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void WithNoBoosterLeftBuyThreeForCoins()
        {
            using Game game = new Game();
            // Set before Start so the saved hammer count is zero and clicking it opens the buy
            // page.
            PlayerPrefs.SetInt(PropType.HAMMER + "count", 0);
            game.Start(2);
            string screen = game.Run("click " + Banner + "hammer", "wait 1", "show");
            Assert.Contains("page BuyPropsPage", screen);
            Assert.Contains("Button-Buy: 300", screen);
            Assert.Contains("image Frame/Content/hammer:", screen);
            Assert.DoesNotContain("Content/cross", screen);
            Assert.DoesNotContain("Button-Free", screen);
            Assert.True(LM.IsPause());

            screen = game.Run("click " + Buy + "Button-Buy", "wait 1", "show");
            // A fresh save holds 500 coins, so buying three hammers for 300 leaves 500 - 300 =
            // 200.
            Assert.Equal(200, InitScript.GetCoinsCount());
            Assert.Equal(3, PropManager.Instance.GetPropCount(PropType.HAMMER));
            Assert.Contains("image PropRoot/hammer:", screen);
            Assert.DoesNotContain("PropRoot/cross", screen);

            // Dismissing the got-prop page and then closing the buy page resumes play.
            screen = game.Run("click UIRoot/Canvas/PopupRoot/GetPropPage/trigger", "click " + Buy + "Button-close", "wait 1", "show");
            Assert.DoesNotMatch("GetPropPage|BuyPropsPage", screen);
            Assert.Contains("button " + Banner + "hammer: 3", screen);
            Assert.False(LM.IsPause());
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void TooFewCoinsBuyNothing()
        {
            using Game game = new Game();
            PlayerPrefs.SetInt(InitScript.COINS, 599);
            // A zero colorful count makes the click open the buy page; with 599 coins the buy
            // click must change neither the coins nor the count.
            PlayerPrefs.SetInt(PropType.COLORFUL + "count", 0);
            game.Start(2);
            string screen = game.Run("click " + Banner + "colorful", "wait 1", "click " + Buy + "Button-Buy", "wait 1", "show");
            Assert.Contains("Button-Buy: 570", screen);
            Assert.DoesNotContain("GetPropPage", screen);
            Assert.Equal(599, InitScript.GetCoinsCount());
            Assert.Equal(0, PropManager.Instance.GetPropCount(PropType.COLORFUL));
        }

        [Fact]
        public void Pause()
        {
            using Game game = Play(2);
            // While the cross is selected the pause button opens nothing; once it is cancelled,
            // the pause page opens.
            game.Run("click " + Banner + "cross", "click " + Page + "ScoreBoard/Button-Pause");
            Assert.DoesNotContain("GamePausePage", game.Run("show"));
            game.Run("click " + Page + "Button-cross", "click " + Page + "ScoreBoard/Button-Pause", "wait 1");
            Assert.True(LM.IsPause());
            (int, int)[] move = FindMove();
            // A valid move tapped while paused is ignored, so all 22 moves remain.
            game.Run(Tap(move[0].Item1, move[0].Item2), Tap(move[1].Item1, move[1].Item2), "wait 2");
            Assert.Equal(22, LM.gameData.remainStep);

            // Restart closes the pause page and play continues, so the same move now runs and
            // leaves 21.
            Assert.DoesNotContain("GamePausePage", game.Run("click " + Paused + "Restart", "wait 1", "show"));
            game.Swap(move);
            Assert.Equal("21", game.Hud("MoveText"));

            // Retry reloads level 1-2 along with its gift page; once that page closes, the moves
            // are back at 22.
            Assert.Contains("text Frame/LevelText: 1-2\n", game.Run("click " + Page + "ScoreBoard/Button-Pause", "wait 1", "click " + Paused + "Retry", "wait 1", "show"));
            game.Run("click " + UI + "GiftPage/Frame/Button-Close");
            game.Settle();
            Assert.Equal("22", game.Hud("MoveText"));

            // Menu leads to the level list, with the play page and the board's fruit sprites gone.
            string screen = game.Run("click " + Page + "ScoreBoard/Button-Pause", "wait 1", "click " + Paused + "Menu", "wait 1", "show");
            Assert.StartsWith("page GameLevelPage", screen);
            Assert.DoesNotContain("GamePlayPage", screen);
            Assert.DoesNotContain("sprite fruit", screen);
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void SdkMessages()
        {
            using Game game = new Game();
            game.Run("wait 1");
            Assert.False(ADState.hasNative || ADState.hasVideo || ADState.hasInterstitialGift || ADState.hasMore || ADState.hasOffer);
            // Message 20 adds its value to the coins: 500 + 250 = 750.
            game.Sdk(20, 250);
            Assert.Equal(AppConst.CoinCount + 250, InitScript.GetCoinsCount());
            string screen = game.Run("show");
            Assert.Contains("text CoinsRoot/coins/Text: 250", screen);
            Assert.DoesNotContain("PropRoot", screen);
            game.Sdk(24, 1);
            Assert.True(ADState.hasNative);
            game.Sdk(24, 0);
            Assert.False(ADState.hasNative);
            Assert.Equal(0, game.Errors);
        }
    }
}
