using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Guide dragged up and down over the cloth picture to mark where it splits.
/// </summary>
public class GuideLine : MonoBehaviour, IDragHandler
{
    /// <summary>
    /// The cloth picture's rect; it shares the guide's parent.
    /// </summary>
    public RectTransform cloth;

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 pos = transform.localPosition;
        float half = cloth.sizeDelta.y / 2;
        pos.y = Mathf.Clamp(pos.y + eventData.delta.y, cloth.localPosition.y - half, cloth.localPosition.y + half);
        transform.localPosition = pos;
    }

    /// <summary>
    /// 0 at the cloth's top, 1 at its bottom.
    /// </summary>
    public float AspectPosition()
    {
        return (cloth.localPosition.y + cloth.sizeDelta.y / 2 - transform.localPosition.y) / cloth.sizeDelta.y;
    }
}
