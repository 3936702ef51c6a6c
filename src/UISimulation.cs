using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the simulation screens: the server simulates the chosen product in a fabric.
/// </summary>
public abstract class UISimulation : MonoBehaviour
{
    public GameObject FlipButton;
    /// <summary>
    /// False while a product's simulation is under way.
    /// </summary>
    public bool isProductLoaded = true;
    public bool IsLoadingProduct { get; set; }

    int curProduct = -1;
    int curFabric = 0;

    /// <summary>
    /// Remembers the product and simulates it in the current fabric.
    /// </summary>
    public void OnClickProduct(int i_index, bool folderLoad, string imageUrl, int productId, int productBackId)
    {
        curProduct = productId;
        Simulate();
    }

    void Simulate()
    {
        isProductLoaded = false;
        RunSimulation(curProduct, DataManager.Instance().ListFabric);
    }

    protected virtual void RunSimulation(int i_curProduct, List<FABRIC> layerFabricList)
    {
        StartCoroutine(RequestSimulation(i_curProduct, layerFabricList));
    }

    /// <summary>
    /// Asks the server; its answer (the cloth's address and box) goes to DataManager.
    /// </summary>
    IEnumerator RequestSimulation(int i_curProduct, List<FABRIC> fabrics)
    {
        string url = DataManager.BaseURL + "/simulate?product=" + i_curProduct;
        if (fabrics.Count > 0)
            url += "&fabric=" + fabrics[curFabric % fabrics.Count]._id;
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            DeleteLoading();
            yield break;
        }
        Dictionary<string, object> answer = MyJson.Read(www.text);
        www.Dispose();
        DataManager data = DataManager.Instance();
        data.SimulOnlyColthURL = (string)answer["url"];
        data.left = System.Convert.ToInt32(answer["left"]);
        data.right = System.Convert.ToInt32(answer["right"]);
        data.top = System.Convert.ToInt32(answer["top"]);
        data.bottom = System.Convert.ToInt32(answer["bottom"]);
        SimulationComplete(true);
    }

    protected abstract string MakeSimulURL(bool isPng = false);
    protected abstract void SimulationComplete(bool isFront);

    /// <summary>
    /// The load is over.
    /// </summary>
    public void DeleteLoading()
    {
        isProductLoaded = true;
    }

    public void SwipeLeft()
    {
        ChangeFabric(-1);
    }

    public void SwipeRight()
    {
        ChangeFabric(1);
    }

    /// <summary>
    /// Steps to the previous/next fabric (wrapping) and simulates the current product again.
    /// </summary>
    void ChangeFabric(int step)
    {
        int count = DataManager.Instance().ListFabric.Count;
        if (curProduct < 0 || !isProductLoaded || count == 0)
            return;
        curFabric = ((curFabric + step) % count + count) % count;
        Simulate();
    }
}
