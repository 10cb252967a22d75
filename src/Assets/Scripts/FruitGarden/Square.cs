using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;
using DG.Tweening;
using FruitGarden;
using DG.Tweening.Core;
using PribeZa.UI;
using LuaFramework;

namespace FruitGarden
{
    /// <summary>
    /// 消除事件类
    /// </summary>
    public class SquareEvent : UnityEvent<Square, int, CrashType>
    {
    }
}
