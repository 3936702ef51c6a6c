/*
 * Turns single-pointer drags on its own UI Image into moving, rotating or resizing the image
 * unit's transform. The mode flags that PanelControl sets through the four properties decide which
 * of these happens. The edge-edit flag is copied to imageUnit.IsImageWarpActive every frame, which
 * shows or hides the warp points. InitImageModule passes a texture and crop bounds to the image
 * unit. GoToMidSet opens MidSet with the cropped cloth texture and registers ChangeClothesMid, so
 * the row MidSet confirms re-splits the cloth into two warp pieces.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
/// <summary>
/// mode and modify the pattern.
/// </summary>
public class ImageControler : MonoBehaviour,IDragHandler
{
    #region Public Var
    /// <summary>
    /// input image for trnasform control
    /// </summary>
    public MakeTwoRawImageWarp imageUnit;
    public PanelControl panelControl;
    public RawImage background;
    public MidSet midset;
    #endregion

    #region Private Var
    /// <summary>
    /// rotate speed value
    /// </summary>
    private float rotateSpeed = 0.1f;
    /// <summary>
    /// Resize rate
    /// </summary>
    private float resizeRate = 0.01f;
    ///<summary>
    ///Turn on or off All Transform USE
    /// </summary>
    private bool _isImageControlOn = false;
    private bool isRotate = false;
    private bool isResize = false;
    private bool isEdgeEdit = false;
    private bool isMove = false;
    #endregion

    #region Unity Lifecycle
    private void Start()
    {
        // Switching on also runs PanelControl.OnClickMove, which with no mode set yet makes move
        // the active drag mode.
        ImageTransformOnOff(true);
    }

    public void ChangeClothesMid(int midpos)
    {
        imageUnit.ClothMiddle = midpos;
    }

    private void Update()
    {
        imageUnit.IsImageWarpActive = isEdgeEdit;
    }
    #endregion

    #region Image Control ++Eventsystem

    public void OnDrag(PointerEventData eventData)
    {
        // A touch count of 0 covers mouse drags, and two or more touches are ignored. Resize wins
        // over rotate, and rotate over move, if several flags are set.
        if (Input.touchCount <= 1)
        {
            if (isResize)
            {
                UpAndDownResize(eventData);
            }
            else if (isRotate)
            {
                SimpleRotateOneTouch(eventData);
            }
            else if (isMove)
            {
                SimpleMove(eventData);
            }
        }
    }

    /// <summary>
    /// simple mode move
    /// </summary>
    /// <param name="eventData"></param>
    private void SimpleMove(PointerEventData eventData)
    {
        // Halving the pointer delta moves the image at half the pointer's speed: a 10-pixel drag
        // moves it 5 units.
        imageUnit.transform.position += (Vector3)(eventData.delta / 2f);
    }

    /// <summary>
    /// simple mode RotateOneTouch
    /// </summary>
    /// <param name="eventData"></param>
    private void SimpleRotateOneTouch(PointerEventData eventData)
    {
        // Only the screen centre's y is used. Above it, a rightward drag turns the image clockwise
        // (negative z angle); below it, anticlockwise. The image follows the pointer like a
        // wheel's rim, and a 20-pixel horizontal drag turns it 2 degrees.
        Vector2 pivotPosition = new Vector2(Screen.width / 2, Screen.height / 2);
        float currentY = eventData.position.y;
        Vector2 deltaPosition = eventData.delta;
        if (currentY > pivotPosition.y)
        {
            imageUnit.transform.Rotate(new Vector3(0, 0, 1), -deltaPosition.x * this.rotateSpeed);

        }
        else
        {
            imageUnit.transform.Rotate(new Vector3(0, 0, 1), deltaPosition.x * this.rotateSpeed);
        }

    }

    /// <summary>
    /// resize simple mode
    /// </summary>
    /// <param name="eventData"></param>
    private void UpAndDownResize(PointerEventData eventData)
    {
        // Each axis grows by its own delta over 300, so a drag of (30, 0) adds 0.1 to x only and a
        // downward drag shrinks y. A step that would bring x or y to 0.3 or below is dropped
        // whole.
        Vector3 scale = imageUnit.transform.localScale + ((Vector3)eventData.delta / 300f);
        if (scale.x > 0.3 && scale.y > 0.3)
        {
            imageUnit.transform.localScale = scale;
        }
    }
    #endregion


    #region Public Method
    public void ResetMask()
    {
        imageUnit.ResetWarp();
    }

    public void GoToMidSet()
    {
        // The texture goes into DataManager before activation because MidSet.OnEnable reads it
        // from there.
        DataManager.Instance().midSetTexture = imageUnit.GetTexture2D();
        midset.gameObject.SetActive(true);
        midset.SetMidPos = ChangeClothesMid;
    }

    #endregion


    #region Private Method

    public void ToggleImageTransform()
    {
        ImageTransformOnOff(!_isImageControlOn);
    }

    private void ImageTransformOnOff(bool onoff)
    {
        _isImageControlOn = onoff;
        // OnClickMove clears every mode and switches move on unless it was already on. The
        // buttons, this Image's raycasts and the warp points are then enabled or disabled
        // together.
        panelControl.OnClickMove();
        panelControl.SetPanelInteract(_isImageControlOn);
        gameObject.GetComponent<Image>().raycastTarget = _isImageControlOn;
        imageUnit.SetImageInteract(_isImageControlOn);
    }

    /// <summary>
    /// input image init for model
    /// </summary>
    /// <param name="original"></param>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <param name="top"></param>
    /// <param name="bottom"></param>
    public void InitImageModule(Texture2D original, int left, int right, int top, int bottom)
    {
        imageUnit.Init(original, left, right, top, bottom);
    }
    #endregion
    #region Getter & Setter
    public bool IsResize
    {
        get { return this.isResize; }
        set { this.isResize = value; }
    }

    public bool IsRotate
    {
        get { return this.isRotate; }
        set { this.isRotate = value; }
    }

    public bool IsEdgeEdit
    {
        get { return this.isEdgeEdit; }
        set { this.isEdgeEdit = value; }
    }
    public bool IsMove
    {
        get { return this.isMove; }
        set { this.isMove = value; }
    }
    #endregion
}
