/*
 * A UISimulation subclass that fits the background RawImage to the DataManager background texture
 * at start. When a simulation completes, it downloads the cloth-only image and hands it, with
 * DataManager's crop bounds, to ImageControler, then removes the loading indicator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Run simulation for SmartCamera
/// </summary>
public class SmartSimulation : UISimulation
{
    public RawImage BackgroundImage;
    public ImageControler imageControl;
    private void Awake()
    {
        
    }

    void Start()
    {
        Vector2 sizeDelta = BackgroundImage.GetComponent<RectTransform>().sizeDelta;
        BackgroundImage.texture = DataManager.Instance().smartCameraBackgroundImage;
        Debug.Log(BackgroundImage.texture.width + "," + BackgroundImage.texture.height);
        float aspectRatio = (float)BackgroundImage.texture.width/BackgroundImage.texture.height;
        // Portrait keeps the height and narrows the width, so 600 by 800 gives 0.75 of the height.
        // Landscape keeps the width and shortens the height, so 1600 by 900 divides the width by
        // about 1.78.
        if (aspectRatio <= 1f)
        {
            sizeDelta.x = aspectRatio * sizeDelta.y;
        }
        else
        {
            sizeDelta.y = sizeDelta.x / aspectRatio;
        }
        BackgroundImage.GetComponent<RectTransform>().sizeDelta = sizeDelta;
    }
    protected override void RunSimulation(int i_curProduct, List<FABRIC> layerFabricList)
    {
        base.RunSimulation(i_curProduct, layerFabricList);
    }

    protected override string MakeSimulURL(bool isPng = false)
    {
        // isPng is not used; the address is the same either way.
        string url = DataManager.BaseURL + DataManager.Instance().SimulOnlyColthURL;
        return url;
    }

    protected override void SimulationComplete(bool isFront)
    {
        string Url = MakeSimulURL();
        StartCoroutine(MakeImageModule(Url));
    }

    private IEnumerator MakeImageModule(string Url)
    {
        WWW www = new WWW(Url);
        // Yielding the WWW object resumes the coroutine once the download finishes.
        yield return www;
        imageControl.InitImageModule(www.texture, DataManager.Instance().left, DataManager.Instance().right, DataManager.Instance().top,
            DataManager.Instance().bottom);
        DestroyImmediate(www.texture);
        www.Dispose();
        Resources.UnloadUnusedAssets();
        DeleteLoading();
    }
}
