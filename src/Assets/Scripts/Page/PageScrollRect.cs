/*
 * Turns a ScrollRect into a pager. Horizontal drag deltas are summed during a drag, and when the
 * drag ends, a move past 10 pixels steps the page index by one, plays a sound and asks
 * SliderControl to tween that child to the centre.
 */
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LuaFramework;

/// <summary>
/// Guarantees the SliderControl that Awake fetches and initialises with this content and viewport;
/// its Childs order is the page order.
/// </summary>
[RequireComponent(typeof(SliderControl))]
public class PageScrollRect : ScrollRect
{
    private SliderControl control;

    private float unitWidth;
    private Vector2 value;

    private int childCount;
    private int current;

    private float deltaX;

    protected override void Awake()
    {
        base.Awake();
        current = 0;
        deltaX = 0;
        control = GetComponent<SliderControl>();
        onValueChanged.AddListener(OnVChange);
        control.Init(content, viewport, this);
    }
    private void OnVChange(Vector2 arg0)
    {
        value = arg0;
    }
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        deltaX = 0;

    }


    public override void OnDrag(PointerEventData eventData)
    {
        deltaX += eventData.delta.x;
        base.OnDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        // A net leftward drag (sum below -10) goes to the next page and a rightward one above 10
        // to the previous page. The index is clamped to the range of Childs, and smaller drags
        // leave the page unchanged.
        if (deltaX < -10)
        {
            current++;
            if (current > control.Childs.Length - 1)
            {
                current = control.Childs.Length - 1;
            }
            AppFacade.Instance.GetManager<SoundManager>("SoundManager").
                Play("Sounds/sound_throw", Vector3.zero, 1, true);
            control.CenterOnItem(control.Childs[current]);
        }
        else if (deltaX > 10)
        {
            current--;
            if (current < 0)
            {
                current = 0;
            }
            AppFacade.Instance.GetManager<SoundManager>("SoundManager").
                Play("Sounds/sound_throw", Vector3.zero, 1, true);
            control.CenterOnItem(control.Childs[current]);
        }


        deltaX = 0;

    }


}
