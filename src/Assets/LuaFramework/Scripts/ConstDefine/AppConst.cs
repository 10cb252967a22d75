namespace LuaFramework
{
    /// <summary>
    /// 游戏常量
    /// </summary>
    public static class AppConst
    {
        /// <summary>
        /// 调试模式：所有关卡解锁
        /// </summary>
        public const bool LevelDebugMode = false;
        /// <summary>
        /// 暂停页显示广告
        /// </summary>
        public const bool ADSMode = false;
        /// <summary>
        /// 初始金币
        /// </summary>
        public const int CoinCount = 500;
        public const int Prop1Count = 3;
        public const int Prop2Count = 3;
        public const int Prop3Count = 3;
    }
}
