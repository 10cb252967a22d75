/*
 * Seven item-kind names held as public static strings, each ending in _ITEM. They are not
 * readonly, so any code can reassign them.
 */
using UnityEngine;

namespace FruitGarden
{
    public static class NormalItemType
    {
        public static string NORMAL = "NORMAL_ITEM";
        public static string H_STRIPE = "H_STRIPE_ITEM";
        public static string V_STRIPE = "V_STRIPE_ITEM";
        public static string PACKAGE = "PACKAGE_ITEM";
        public static string BOMB = "BOMB_ITEM";
        public static string _5STEP = "5STEP_ITEM";
        public static string RANDOM = "RANDOM_ITEM";
    }
}
