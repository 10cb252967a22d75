/*
 * Static delegate slots for item crashes, button clicks and page show and hide. The item code
 * invokes the crash slots directly, so each one needs a handler before any crush.
 */
using UnityEngine;
using PribeZa.UI;
using FruitGarden;

public class GlobalDelegate
{
    //消除的一些块调用的回调
    public delegate void ItemInterCrash(Item item);
    public static ItemInterCrash OnItemInterCrash;
    public delegate void ItemExterCrash(Item item);
    public static ItemExterCrash OnItemExterCrash;

    public delegate void ButtonClick();
    public static ButtonClick OnButtonClick;
    public delegate void PageShow(TTUIPage page);
    public static PageShow OnPageShow;
    public delegate void PageHide(TTUIPage page);
    public static PageHide OnPageHide;
}
