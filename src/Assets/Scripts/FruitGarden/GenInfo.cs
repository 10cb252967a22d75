/*
 * Small shared data types: GenInfo pairs a board Square with the BaseItemData meant for it,
 * GameStateEvent is a UnityEvent carrying two GameState values, and VoidEvent is an argument-free
 * UnityEvent.
 */
using UnityEngine;
using LuaFramework;
using DG.Tweening;

namespace FruitGarden
{
    /// <summary>
    /// 初始化数据对象
    /// </summary>
    public class GenInfo
    {
        public Square target;
        public BaseItemData data;

        public GenInfo(Square square, BaseItemData data)
        {
            target = square;
            this.data = data;
        }
    }

    /// <summary>
    /// 游戏状态切换事件
    /// </summary>
    public class GameStateEvent : UnityEngine.Events.UnityEvent<GameState, GameState>
    {

    }

    /// <summary>
    /// 空参数事件
    /// </summary>
    public class VoidEvent : UnityEngine.Events.UnityEvent
    {

    }
}
