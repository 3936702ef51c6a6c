using UnityEngine;
using UnityEngine.EventSystems;
/// <summary>
/// point controler for draw
/// </summary>
public class PointController : MonoBehaviour,IDragHandler
{
    public void OnDrag(PointerEventData eventData)
    {
        // The handle follows the pointer one-to-one in screen space. Its displacement becomes a
        // warp corner offset.
        gameObject.transform.position += (Vector3)eventData.delta;
    }
}
