using UnityEngine;
using UnityEngine.UI;
using OpenCVForUnity;

/// <summary>
/// A picture (this RawImage) with four grab handles, TL, TR, BR, BL; flattens the quad they mark.
/// </summary>
public class GrabView : MonoBehaviour
{
    /// <summary>
    /// Handles (children), local positions relative to the picture's centre.
    /// </summary>
    public GameObject[] _grabPoint = new GameObject[4];
    /// <summary>
    /// The flattened picture, filled in place.
    /// </summary>
    public Texture2D _texResult;
    public bool _isClipView;
    public bool loadGrabState;

    /// <summary>
    /// true: the handles come back from DataManager's last grab points.
    /// </summary>
    public void Initialize(bool i_loadGrab)
    {
        if (i_loadGrab)
        {
            Vector3[] points = _isClipView ? DataManager.Instance().LastClipGrabPoints : DataManager.Instance().LastFlatGrabPoints;
            for (int i = 0; i < _grabPoint.Length; i++)
                _grabPoint[i].transform.position = points[i];
        }
        loadGrabState = i_loadGrab;
    }

    /// <summary>
    /// Warps the quad under the handles flat into _texResult, as big as its longer edges.
    /// </summary>
    public void TextureFlat()
    {
        Texture2D tex = (Texture2D)GetComponent<RawImage>().texture;
        Vector2 size = GetComponent<RectTransform>().sizeDelta;
        // Pixel coordinates with y from the top (Mat rows run top-down), pixel centres at .5.
        Vector2[] p = new Vector2[4];
        double[] src = new double[8];
        for (int i = 0; i < 4; i++)
        {
            Vector3 local = _grabPoint[i].transform.localPosition;
            p[i] = new Vector2((local.x / size.x + 0.5f) * tex.width, (0.5f - local.y / size.y) * tex.height);
            src[2 * i] = p[i].x - 0.5;
            src[2 * i + 1] = p[i].y - 0.5;
        }
        int width = Mathf.Max(1, Mathf.RoundToInt(Mathf.Max((p[1] - p[0]).magnitude, (p[2] - p[3]).magnitude)));
        int height = Mathf.Max(1, Mathf.RoundToInt(Mathf.Max((p[3] - p[0]).magnitude, (p[2] - p[1]).magnitude)));
        Mat srcQuad = new Mat(4, 1, CvType.CV_32FC2);
        srcQuad.put(0, 0, src);
        Mat dstQuad = new Mat(4, 1, CvType.CV_32FC2);
        dstQuad.put(0, 0, -0.5, -0.5, width - 0.5, -0.5, width - 0.5, height - 0.5, -0.5, height - 0.5);
        Mat img = new Mat(tex.height, tex.width, CvType.CV_8UC3);
        Utils.texture2DToMat(tex, img);
        Mat flat = new Mat(height, width, CvType.CV_8UC3);
        Imgproc.warpPerspective(img, flat, Imgproc.getPerspectiveTransform(srcQuad, dstQuad), new Size(width, height));
        _texResult.Resize(width, height);
        Utils.matToTexture2D(flat, _texResult);
    }
}
