/*
 * Scrolls a ScrollRect so that a chosen child of its content sits at the viewport centre. Init
 * must run first; it snapshots the content's children in order, so Childs does not include
 * children added later. CenterOnItem turns the gap between the target's centre and the viewport's
 * centre into a normalizedPosition change and tweens to it with DOTween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SliderControl : MonoBehaviour
{

    private RectTransform contentTransform;

    private RectTransform viewPointTransform;

    private ScrollRect scrollRect;

    private RectTransform[] childs;


    [SerializeField]
    private float speed = 0.5f;

    public RectTransform ContentTransform { get => contentTransform; set => contentTransform = value; }
    public RectTransform ViewPointTransform { get => viewPointTransform; set => viewPointTransform = value; }
    public ScrollRect ScrollRect { get => scrollRect; set => scrollRect = value; }
    public RectTransform[] Childs { get => childs; }

    public void Init(RectTransform content, RectTransform viewport, ScrollRect scrollrect)
    {
        childs = new RectTransform[content.childCount];
        for (int i = 0; i < content.childCount; i++)
        {
            childs[i] = (RectTransform)content.GetChild(i);
        }
        scrollRect = scrollrect;
        contentTransform = content;
        viewPointTransform = viewport;
    }

    public void CenterOnItem(int index)
    {
        // Out-of-range indexes are ignored.
        if (index >= 0 && index < childs.Length)
        {
            CenterOnItem(childs[index]);
        }
    }

    public void CenterOnItem(RectTransform target)
    {

        // Both centres are expressed in the scroll rect's local space, and newPos is the viewport
        // centre minus the target centre.
        var contentCorners = GetWorldPointInWidget(scrollRect.GetComponent<RectTransform>(), GetWidgetWorldPoint(target));
        var viewPointCorners = GetWorldPointInWidget(scrollRect.GetComponent<RectTransform>(), GetWidgetWorldPoint(viewPointTransform));
        Vector3 newPos = viewPointCorners - contentCorners;
        newPos.z = 0;
        // Divides by the scrollable range (content size minus viewport size). For example, with
        // content 1000 wide and a viewport 250 wide, a target 375 right of centre gives -375 / 750
        // = -0.5, and subtracting that raises normalized x by 0.5.
        Vector2 normalized = new Vector2(
            newPos.x / (contentTransform.rect.width - viewPointTransform.rect.width),
            newPos.y / (contentTransform.rect.height - viewPointTransform.rect.height));

        normalized = scrollRect.normalizedPosition - normalized;

        // Clamped so the tween never goes past either end of the content.
        normalized.x = Mathf.Clamp01(normalized.x);
        normalized.y = Mathf.Clamp01(normalized.y);
        DOTween.To(() => scrollRect.normalizedPosition, x => scrollRect.normalizedPosition = x, normalized, speed);
    }


    /// <summary>
    /// 获取UI元件的世界坐标
    /// </summary>
    /// <param name="target">目标元件</param>
    /// <returns>世界坐标</returns>
    private Vector3 GetWidgetWorldPoint(RectTransform target)
    {
        //画布中心的世界坐标 = rect中心点世界坐标 + size * (0.5 - pivot)


        var pivotDeriveOffset = new Vector3(
            (0.5f - target.pivot.x) * target.rect.size.x,
            (0.5f - target.pivot.y) * target.rect.size.y,
            0);

        //画布中心的世界坐标 = 画布坐标转换为local空间，再应用父节点的变换(得到相对unity世界坐标的偏移)
        Vector3 localPosition = target.localPosition + pivotDeriveOffset;
        // Shifts from the pivot to the rect centre; for example, pivot (0, 0.5) on a 200 × 100
        // rect adds (100, 0). The point is mapped through the parent, so the target must have one.
        return target.parent.TransformPoint(localPosition);
    }

    /// <summary>
    /// 获取世界坐标相对于某UI的坐标
    /// </summary>
    /// <param name="target">目标UI</param>
    /// <param name="worldPoint">世界坐标</param>
    private Vector3 GetWorldPointInWidget(RectTransform target, Vector3 worldPoint)
    {
        return target.InverseTransformPoint(worldPoint);
    }


    ///居中显示的指定道具
    private void CenterToSelected(GameObject selected)
    {
        RectTransform selectItem = selected.GetComponent<RectTransform>();
        Vector3 viewCenterPos = viewPointTransform.position + (Vector3)viewPointTransform.rect.center;
        Debug.Log("Mask Center Pos: " + viewCenterPos);
        Vector3 selectItemCenterPos = selectItem.position;
        Debug.Log("Item Center Pos: " + selectItemCenterPos);

        //Center Pos Error = Mask Center Pos - Item Center Pos
        Vector3 CenterPosError = viewCenterPos - selectItemCenterPos;
        CenterPosError.z = 0;
        Vector3 contentTargetPos = contentTransform.position + CenterPosError;
        DOTween.To(() => contentTransform.position, x => contentTransform.position = x, contentTargetPos, 5);
    }

    void Update()
    {
        
    }

}
