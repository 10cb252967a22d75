/*
 * Shared enums for item ids, crash and elimination kinds, game states, directions, overlays and
 * props.
 */
namespace FruitGarden
{
    /// <summary>
    /// 物件编号
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// FRUIT and GRID_1 share the value 0, so they compare equal and ToString on 0 gives only
        /// one of the names. AI treats id 0 as plain fruit.
        /// </summary>
        FRUIT = 0,
        GRID_1 = 0,
        STRIPE_H = 1,
        STRIPE_V = 2,
        /// <summary>
        /// ItemType values have gaps, so not every integer in 0..17 is a named member.
        /// </summary>
        TAFFY_1 = 3,
        TAFFY_2 = 4,
        BOMB = 7,
        DAZZLE = 8,
        ICE = 10,
        ICE_SQUARE = 12,
        PINEAPPLE = 14,
        HAPPY_DOG = 15,
        PULLER = 16,
        JELLY = 17
    }

    /// <summary>
    /// 消除方式
    /// </summary>
    public enum CrashType
    {
        NONE,
        MATCH,
        STRIPE,
        SUDOKU,
        COLORFUL,
        HAMMER,
        STRIPE_AND_STRIPE,
        STRIPE_AND_SUDOKU,
        SUDOKU_AND_SUDOKU
    }

    /// <summary>
    /// 游戏状态
    /// </summary>
    public enum GameState
    {
        NONE,
        LEVEL_PAGE,
        GAME_LEVEL_PAGE,
        PLAYING,
        SWITCHING,
        RESWITCHING,
        DESTROYING,
        TWEENING,
        FALLING,
        UPDATE,
        PAUSE,
        Win,
        OVER
    }

    /// <summary>
    /// 特殊消除方式
    /// </summary>
    public enum EliminateType
    {
        NONE,
        SINGLE_HORIZONTAL,
        SINGLE_VERTICAL,
        CROSS_HORIZONTAL,
        CROSS_VERTICAL,
        THREE_HORIZONTAL,
        THREE_VERTICAL,
        HORIZONTAL_VERTICAL,
        THREE_SUDOKU,
        FIVE_SUDOKU,
        SAME_COLOR,
        ALL_ITEMS
    }

    /// <summary>
    /// 查找匹配的方向
    /// </summary>
    public enum FindSeparating
    {
        NONE,
        HORIZONTAL,
        VERTICAL
    }

    /// <summary>
    /// 特殊障碍种类
    /// </summary>
    public enum SpecialItemType
    {
        None,
        Virus,
        Balloon,
        Box
    }

    /// <summary>
    /// 覆盖物种类
    /// </summary>
    public enum OverlayType
    {
        /// <summary>
        /// Values start at 5, so default(OverlayType), which is 0, is not a named member.
        /// </summary>
        Lock = 5,
        OIL = 6
    }

    /// <summary>
    /// 方向
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// AI uses RIGHT and DOWN when checking whether a square's edge can be crossed.
        /// </summary>
        UP,
        DOWN,
        LEFT,
        RIGHT,
        LEFT_UP,
        RIGHT_UP,
        LEFT_DOWN,
        RIGHT_DOWN
    }

    /// <summary>
    /// 道具种类
    /// </summary>
    public enum PropType
    {
        NONE,
        HAMMER,
        CROSS,
        COLORFUL
    }
}
