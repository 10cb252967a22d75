using UnityEngine;

namespace FruitGarden
{
    /// <summary>
    /// Several of these strings are both resource file names and pool keys. STRIPE is only a pool
    /// key, because its prefab is loaded from another path.
    /// </summary>
    public static class EffectName
    {
        /// <summary>
        /// 条纹消除
        /// </summary>
        public static string STRIPE = "EFFECT_Strerwerwrew";
        /// <summary>
        /// 合成方块消除
        /// </summary>
        public static string SYNTHETISE = "effect_synthetise";
        /// <summary>
        /// 炸弹消除
        /// </summary>
        public static string BOMB = "effect_bomb";
        /// <summary>
        /// 传送门
        /// </summary>
        public static string WARP_GATE = "effect_WarpGate";
        /// <summary>
        /// 彩球
        /// </summary>
        public static string COLORFUL = "effect_same_01";
        /// <summary>
        /// 彩球飞行
        /// </summary>
        public static string COLORFUL_FLY = "effect_same_fly";
        /// <summary>
        /// 礼盒特效
        /// </summary>
        public static string GIFT_BOMB = "effect_lihe";
        /// <summary>
        /// 连击提示字体
        /// </summary>
        public static string COMBO_WORD = "combo_word";
        /// <summary>
        /// 移动奖励文字
        /// </summary>
        public static string MOVE_BONUS = "move_bonus";
        /// <summary>
        /// 无步骤的字体
        /// </summary>
        public static string NO_MATCHES = "No_more_matching";
        /// <summary>
        /// 泡沫
        /// </summary>
        public static string BUBBLE = "effect_paopao_";

        /// <summary>
        /// 焰火
        /// </summary>
        public static string FireWorks = "effect_fireworks_bomb";
    }
}
