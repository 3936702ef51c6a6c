/*
 * Shows the cloth texture stored in DataManager, sized to its aspect, and turns the guide line's
 * position into a pixel row. Confirming stores the row and a dirty flag in DataManager, passes the
 * row to the SetMidPos callback and hides the panel; cancelling only hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MidSet : MonoBehaviour
{

    public RawImage clothUI;
    public System.Action<int> SetMidPos;
    public GuideLine guideLine;

    private Texture2D clothTexture;

    Vector2 originSizeDelta;

    private void Awake()
    {
        originSizeDelta = clothUI.GetComponent<RectTransform>().sizeDelta;
    }

    private void OnEnable()
    {
        clothTexture = DataManager.Instance().midSetTexture;
        // Portrait or square textures get a width of aspect times the cached height, so 0.5 halves
        // it. Wider ones keep the cached size. Sizing always starts from originSizeDelta, not from
        // the previous result.
        float aspect = (float)clothTexture.width/clothTexture.height;
        Vector2 sizeDelta = originSizeDelta;
        if (aspect <= 1)
        {
            sizeDelta.x = aspect * sizeDelta.y;
        }
        clothUI.GetComponent<RectTransform>().sizeDelta = sizeDelta;
        clothUI.texture = clothTexture;
    }

    public void ConformClothMid()
    {
        // A guide position of 0.3 on a 630-pixel texture gives row 189.
        int mid = (int)(guideLine.AspectPosition() * clothTexture.height);
        Debug.Log(mid);
        mid = Mathf.Clamp(mid, 0, clothTexture.height);
        DataManager.Instance().midSetMidPos = mid;
        DataManager.Instance().midSetDirty = true;
        SetMidPos(mid);
        gameObject.SetActive(false);
    }

    public void Cancel()
    {
        gameObject.SetActive(false);
    }
}
