/*
 * Crops a cloth region out of a source texture and shows it either as one warped RawImage piece
 * or, split at a middle row, as an upper and a lower piece whose shared edge stays joined. Six
 * draggable point transforms drive the warp: each frame their displacement from recorded rest
 * positions becomes the pieces' corner offsets. Init and SetOriginalImage rebuild the cropped
 * texture, and the ClothMiddle setter chooses one or two pieces. Switching saves the current
 * offsets, resizes the pieces, resets the rest positions and re-applies the offsets, so an
 * existing warp carries over.
 */
using UnityEngine;
using UnityEngine.UI;

public class MakeTwoRawImageWarp : MonoBehaviour
{
    /// <summary>
    /// fine original image -> warp to image is Model, Cloth Image, orrigilcloth image
    /// </summary>
    private Texture2D original, originalCloth;


    /// <summary>
    /// middle sperator object
    /// </summary>
    public Fenderrio.ImageWarp.RawImageWarp up, down;

    public int Middle;
    /// <summary>
    /// height
    /// </summary>
    private int clothMiddle;


    /// <summary>
    /// mid set module
    /// </summary>
    private float middleAspect;


    /// <summary>
    /// Control warp by mouse
    /// </summary>
    private bool move;
    private Vector3 firstMousePosition;
    private const float touchUnder = 5f;


    /// <summary>
    ///IsActive all image Point
    ///Manage point position
    /// </summary>
    private bool isImageWarpActive;
    /// <summary>
    /// Order matters: 0 and 1 are the upper piece's top corners, 2 and 3 its bottom corners, 4 and
    /// 5 the lower piece's bottom corners.
    /// </summary>
    public Transform[] RedPoints = new Transform[6];
    /// <summary>
    /// Rest positions recorded by PointSync; only x and y are copied.
    /// </summary>
    private Vector3[] BaseRedPoints = new Vector3[6];

    private float Sensitivity = 50f;

    /// <summary>
    /// editor for unimode or twomode
    /// </summary>
    private bool isUniMode = false;
    private bool previousUniMode = false;
    private RectTransform rectTransform;

    /// <summary>
    /// Worse option, 
    /// will change to Dynamic varaible
    /// fixed Height for product
    /// </summary>
    public int fixedHeight = 800;

    /// <summary>
    /// left, right, top, bottom pivot
    /// </summary>
    private int left = 346, right = 696, top = 389, bottom = 1019;


    /// <summary>
    /// clothStartPoint
    /// </summary>
    public int startX = 0, startY = 0;

    private int upperContentHeight = 1500;
    private int shoulderPos = 500;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        PointSync();
    }

    /// <summary>
    /// make cloth!
    /// </summary>
    private void MakeClothPart()
    {
        // With the default bounds this is 350 by 630 pixels.
        originalCloth = new Texture2D(right - left, bottom - top);
        for (int i = 0; i < originalCloth.width; i++)
        {
            for (int j = 0; j < originalCloth.height; j++)
            {
                // The bounds are given with y measured from the top, while texture rows count from
                // the bottom. Source row original.height-1-(j+top) is written to flipped destination
                // row height-j-1.
                originalCloth.SetPixel(i, originalCloth.height - j - 1, original.GetPixel(i + left, original.height - 1 - (j + top)));
            }
        }
        originalCloth.Apply();
    }

    /// <summary>
    /// init image module
    /// </summary>
    /// <param name="original"> original texture map</param>
    /// <param name="left"> texture left pivot</param>
    /// <param name="right">texture right pivot</param>
    /// <param name="top">texture top pivot</param>
    /// <param name="bottom">texture bottom pivot</param>
    public void Init(Texture2D original, int left, int right, int top, int bottom)
    {
        this.original = original;
        this.left = left;
        this.right = right;
        this.top = top;
        this.bottom = bottom;


        int height = bottom - top;
        // Scale only ever shrinks: a 630-pixel-tall crop gives 800/630, clamped to 1, while a
        // 1000-pixel crop gives 0.8.
        float aspect = (float)fixedHeight/height;
        aspect = Mathf.Clamp(aspect, 0f, 1f);
        // Negative half the crop width centres the upper piece horizontally; startY is 500 with
        // the fixed values 1500 and 500.
        startX = -(right - left)/2;
        startY = (upperContentHeight- shoulderPos)/2;
        up.rectTransform.localPosition = new Vector2(startX, startY);
        rectTransform.localScale = new Vector2( aspect, aspect);
        MakeClothPart();
        // Re-applying the stored middle splits the new crop the same way; with clothMiddle still
        // 0, it becomes one piece.
        ClothMiddle = clothMiddle;
    }
	
	// Update is called once per frame
	void Update ()
	{
        // Offsets are refreshed every frame, and the lower piece and its two points stay hidden in
        // one-piece mode.
        PointRawImageWarpSync();
	    down.gameObject.SetActive(!IsUniMode);
        RedPoints[4].gameObject.SetActive(!IsUniMode && isImageWarpActive);
        RedPoints[5].gameObject.SetActive(!IsUniMode && isImageWarpActive);
    }

    /// <summary>
    /// point synchronize
    /// </summary>
    private void PointSync()
    {
        // localPosition is taken as each piece's top-left corner; the other corners lie its width
        // to the right and its height downward.
        RedPoints[0].localPosition = up.transform.localPosition;
        RedPoints[1].localPosition = up.transform.localPosition + new Vector3(up.rectTransform.sizeDelta.x, 0);
        RedPoints[2].localPosition = up.transform.localPosition + new Vector3(0, -up.rectTransform.sizeDelta.y);
        RedPoints[3].localPosition = up.transform.localPosition + new Vector3(up.rectTransform.sizeDelta.x, -up.rectTransform.sizeDelta.y);
        RedPoints[4].localPosition = down.transform.localPosition + new Vector3(0, -down.rectTransform.sizeDelta.y);
        RedPoints[5].localPosition = down.transform.localPosition + new Vector3(down.rectTransform.sizeDelta.x, -down.rectTransform.sizeDelta.y);
        for (int i = 0; i < 6; i++)
        {
            BaseRedPoints[i].x = RedPoints[i].localPosition.x;
            BaseRedPoints[i].y = RedPoints[i].localPosition.y;
        }

    }


    /// <summary>
    /// pointsync
    /// </summary>
    private void PointRawImageWarpSync()
    {
        float zoomout = 1f;
        up.cornerOffsetTL = zoomout * (RedPoints[0].localPosition - BaseRedPoints[0]);
        up.cornerOffsetTR = zoomout * (RedPoints[1].localPosition - BaseRedPoints[1]);
        up.cornerOffsetBL = zoomout * (RedPoints[2].localPosition - BaseRedPoints[2]);
        up.cornerOffsetBR = zoomout * (RedPoints[3].localPosition - BaseRedPoints[3]);

        // The lower piece's top corners reuse the upper piece's bottom offsets, so the seam moves
        // as one edge.
        down.cornerOffsetTL = up.cornerOffsetBL;
        down.cornerOffsetTR = up.cornerOffsetBR;
        down.cornerOffsetBL = zoomout * (RedPoints[4].localPosition - BaseRedPoints[4]);
        down.cornerOffsetBR = zoomout * (RedPoints[5].localPosition - BaseRedPoints[5]);
    }

    /// <summary>
    /// make two body from unibody
    /// </summary>
    /// <param name="yPivot"></param>
    private void MakeTwoBody(int yPivot)
    {
        Debug.Log("Divide");
        // Offsets are saved before sizes change. PointSync then moves the points to the new rest
        // corners, and LoadCornerData adds the saved offsets back.
        SaveCornerData();
        // Texture rows count from the bottom, so the upper piece takes the top yPivot rows: for
        // height 630 and yPivot 200, rows 430 to 629.
        Texture2D upbody = new Texture2D(originalCloth.width, yPivot);
        for (int i = 0; i < upbody.width; i++)
        {
            for (int j = 0; j < upbody.height; j++)
            {
                upbody.SetPixel(i, j, originalCloth.GetPixel(i, j + originalCloth.height - yPivot));
            }
        }
        upbody.Apply();
        up.rectTransform.sizeDelta = new Vector2(upbody.width, upbody.height);
        up.texture = upbody;


        // The lower piece takes rows 0 up to and including the upper piece's first row, 0 to 430
        // in that example, so the two overlap by one row.
        Texture2D downbody = new Texture2D(originalCloth.width, originalCloth.height - yPivot + 1);
        for (int i = 0; i < downbody.width; i++)
        {
            for (int j = 0; j < downbody.height; j++)
            {
                downbody.SetPixel(i, j, originalCloth.GetPixel(i, j));
            }
        }
        downbody.Apply();
        down.rectTransform.sizeDelta = new Vector2(downbody.width, downbody.height);
        // Placed yPivot below the upper piece's top-left corner, which is exactly the upper
        // piece's bottom edge.
        down.rectTransform.localPosition = -new Vector2(0, yPivot) + (Vector2)up.rectTransform.localPosition;
        down.texture = downbody;

        for (int i = 0; i < originalCloth.width; i++)
        {
            downbody.SetPixel(i, downbody.height - 1, downbody.GetPixel(i, originalCloth.height - yPivot));
        }
        downbody.Apply();

        // Setting the mode before PointSync and LoadCornerData records the previous mode that
        // LoadCornerData branches on.
        IsUniMode = false;
        PointSync();
        LoadCornerData();
        Debug.Log(up.rectTransform.sizeDelta);
    }

    /// <summary>
    /// make onebody
    /// right each point
    /// </summary>
    private void MakeUniBody()
    {
        {
            SaveCornerData();
            up.rectTransform.sizeDelta = new Vector2(originalCloth.width, originalCloth.height);
            up.texture = originalCloth;
            IsUniMode = true;
            PointSync();
            LoadCornerData();
        }
    }


    /// <summary>
    /// Save Corner Data for Converting Between Mode
    /// </summary>
    private void SaveCornerData()
    {
        upTL = up.cornerOffsetTL;
        upTR = up.cornerOffsetTR;
        upBL = up.cornerOffsetBL;
        upBR = up.cornerOffsetBR;
        downBL = down.cornerOffsetBL;
        downBR = down.cornerOffsetBR;
    }

    /// <summary>
    /// load corner;
    /// </summary>
    private void LoadCornerData()
    {
        // Top corners keep their saved offsets in every case; the bottom ones depend on which mode
        // is left and which is entered.
        RedPoints[0].localPosition += upTL;
        RedPoints[1].localPosition += upTR;
        if (IsUniMode)
        {
            if (previousUniMode)
            {
                RedPoints[2].localPosition += upBL;
                RedPoints[3].localPosition += upBR;
            }
            else
            {
                // Leaving two pieces, the single piece's bottom corners take the lower piece's
                // bottom offsets.
                RedPoints[2].localPosition += downBL;
                RedPoints[3].localPosition += downBR;
            }
        }
        else
        {
            if (previousUniMode)
            {
                // Leaving one piece, the new middle corners are interpolated between the old top
                // and bottom offsets at the split's fraction of the height. With middleAspect
                // 0.25, that is three quarters of the top offset plus a quarter of the bottom one.
                RedPoints[2].localPosition += upTL * (1 - middleAspect) + upBL * (middleAspect);
                RedPoints[3].localPosition += upTR * (1 - middleAspect) + upBR * (middleAspect);
                RedPoints[4].localPosition += upBL;
                RedPoints[5].localPosition += upBR;
            }
            else
            {
                // Staying in two pieces, every corner keeps its own offset.
                RedPoints[2].localPosition += upBL;
                RedPoints[3].localPosition += upBR;
                RedPoints[4].localPosition += downBL;
                RedPoints[5].localPosition += downBR;
            }
        }
    }

    public void SetOriginalImage(Texture2D brandnew)
    {
        original = brandnew;
        MakeClothPart();
    }

    /// <summary>
    /// cornerpoints
    /// </summary>
    private Vector3 upTL, upTR, upBL, upBR, downBL, downBR;
    public void ResetWarp()
    {
        up.ResetMesh();
        down.ResetMesh();
        MakeUniBody();
    }



    /// <summary>
    /// input image interactable
    /// </summary>
    /// <param name="interact"></param>
    public void SetImageInteract(bool interact)
    {
        foreach(Transform point in RedPoints)
        {
            // Toggling raycastTarget decides whether pointer events reach each point's Image.
            point.gameObject.GetComponent<Image>().raycastTarget = interact;
        }
    }
    #region Getter & Setter
    public bool IsImageWarpActive
    {
        get { return this.isImageWarpActive; }
        set
        {
            // Returns early when unchanged, so the per-frame assignment from ImageControler
            // toggles the points only on an actual change.
            if (isImageWarpActive == value)
                return;
            foreach (Transform trans in RedPoints)
            {
                trans.gameObject.SetActive(value);
            }
            isImageWarpActive = value;
        }
    }

    public int ClothMiddle
    {
        get { return this.clothMiddle; }
        set
        {
            // 0, the full height or anything beyond means no split and one piece; clothMiddle then
            // keeps its previous value.
            if (value <= 0|| value>=originalCloth.height)
            {
                MakeUniBody();
            }
            else
            {
                clothMiddle = value;
                // The split's fraction of the height, e.g. 189 of 630 gives 0.3; LoadCornerData
                // uses it when leaving one-piece mode.
                middleAspect = (float)clothMiddle / originalCloth.height;
                Debug.Log(string.Format("{0}, {1}, {2}", clothMiddle, middleAspect, originalCloth.height));
                MakeTwoBody(clothMiddle);
            }
        }
    }

    public bool IsUniMode
    {
        get { return this.isUniMode; }
        set
        {
            // Every assignment, even of the same value, shifts the current mode into
            // previousUniMode.
            previousUniMode = this.isUniMode;
            this.isUniMode = value;
        }
    }

    public Texture2D GetTexture2D()
    {
        return this.originalCloth;
    }
    #endregion


}
