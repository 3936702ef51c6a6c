/*
 * Holds the app's shared state as a single instance: the shot, temp and mid-set textures, the kept
 * grab points, the simulated cloth's box, and the catalog lists the server fills. Every server
 * call goes through Request, which starts a Download coroutine on a WWWHelper object in the scene,
 * parses the JSON into the expected type and hands it to a callback. The callbacks store the lists
 * and then announce them with Broadcast: 300 for categories, 302 for layer-matching categories,
 * 100 for front products and 101 for back products. Fabric lists are stored without any broadcast.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The app's shared data (shot, grab points, simulated cloth) and the server's catalog.
/// Each answer is sent to the scene as MessageReceiver(code).
/// </summary>
public class DataManager
{
    public static string BaseURL = "http://127.0.0.1:8080";

    static DataManager _instance;

    /// <summary>
    /// Created on the first call and reused after that, so every screen reads and writes the same
    /// lists and textures.
    /// </summary>
    public static DataManager Instance()
    {
        if (_instance == null) _instance = new DataManager();
        return _instance;
    }

    public Texture2D _textureShot;
    public Texture2D _textureTemp;
    /// <summary>
    /// Only another name for the shot; it is not a separate copy.
    /// </summary>
    public Texture2D smartCameraBackgroundImage { get { return _textureShot; } }

    public Texture2D midSetTexture;
    public int midSetMidPos;
    public bool midSetDirty;

    /// <summary>
    /// The four handles of each editor view, in the same TL, TR, BR, BL order as the grab views.
    /// </summary>
    public Vector3[] LastFlatGrabPoints = new Vector3[4];
    public Vector3[] LastClipGrabPoints = new Vector3[4];

    // 시뮬레이션 결과 (옷 이미지 주소와 옷 영역)
    public string SimulOnlyColthURL;
    public int left, right, top, bottom;

    public List<CATEGORY_LEVEL> ListCategoryLevel = new List<CATEGORY_LEVEL>();
    public List<PRODUCT_CATEGORY> ListProductCategory = new List<PRODUCT_CATEGORY>();
    public List<PRODUCT> ListProduct = new List<PRODUCT>();
    public List<PRODUCT> ListProductBack = new List<PRODUCT>();
    public List<FABRIC> ListFabric = new List<FABRIC>();
    public int ProductPictureIndex;
    /// <summary>
    /// Starts at -1, which matches no button index.
    /// </summary>
    public int defaultClickButtonIndex = -1;

    WWWHelper _helper;

    public void SetShotTexture(Texture2D i_tex)
    {
        _textureShot = i_tex;
    }

    public void SetTempTexture(Texture2D i_tex)
    {
        _textureTemp = i_tex;
    }

    /// <summary>
    /// The path from the marker on, e.g. ".../DPing/a.png" with "/DPing" gives "/DPing/a.png".
    /// </summary>
    public static string StringTrimmerForFileAndFolder(string i_path, string i_marker)
    {
        // Uses an ordinal search, so case and culture make no difference; if the marker is
        // missing, the whole path comes back unchanged.
        int index = i_path.IndexOf(i_marker, System.StringComparison.Ordinal);
        return index < 0 ? i_path : i_path.Substring(index);
    }

    public string GetProductImageURL(int i_index)
    {
        // The product's image URL is relative and is added to BaseURL; i_index must be within
        // ListProduct.
        return BaseURL + ListProduct[i_index]._image_url;
    }

    /// <summary>
    /// Makes sure the scene has the helper that runs the downloads (a new one after a scene change).
    /// </summary>
    public void SignupToWWWHelper()
    {
        // This relies on Unity's overloaded bool check. A helper destroyed by a scene change
        // counts as missing, so a new one is made in the current scene.
        if (!_helper) _helper = new GameObject("WWWHelper").AddComponent<WWWHelper>();
    }

    public void RequestProductAllCategories()
    {
        Request<List<CATEGORY_LEVEL>>("/categories", null, list => ReadCategories(list, 300));
    }

    public void RequestLayerMatchingProductAllCategories()
    {
        Request<List<CATEGORY_LEVEL>>("/categories?layer=1", null, list => ReadCategories(list, 302));
    }

    public void RequestProductPictureList(int i_cid)
    {
        // ProductPictureIndex changes only when the cid is one of the known leaves; otherwise it
        // keeps its old value.
        int index = ListProductCategory.FindIndex(c => c._cid == i_cid);
        if (index >= 0) ProductPictureIndex = index;
        // Two independent requests, so the order of 100 and 101 depends on which answer arrives
        // first.
        Request<List<PRODUCT>>("/products?side=front&cid=" + i_cid, null, list => { ListProduct = list; Broadcast(100); });
        Request<List<PRODUCT>>("/products?side=back&cid=" + i_cid, null, list => { ListProductBack = list; Broadcast(101); });
    }

    public void RequestFabricPictureList(int i_cid, int i_count)
    {
        // The fabric list is replaced quietly; screens that need it must read it after the request
        // has finished.
        Request<List<FABRIC>>("/fabrics?cid=" + i_cid + "&count=" + i_count, null, list => ListFabric = list);
    }

    public void RequestImageSearch(byte[] i_png)
    {
        Request<Dictionary<string, List<PRODUCT>>>("/search", i_png, answer =>
        {
            // A missing key leaves the list null, and the lines below turn that into an empty
            // list, so receivers never see null.
            List<PRODUCT> front, back;
            answer.TryGetValue("front", out front);
            answer.TryGetValue("back", out back);
            ListProduct = front ?? new List<PRODUCT>();
            ListProductBack = back ?? new List<PRODUCT>();
            Broadcast(100);
            Broadcast(101);
        });
    }

    public void Broadcast(int code)
    {
        // FindObjectsOfType returns only active objects, so inactive objects miss the message. On
        // each object found, every component that has a MessageReceiver method gets the code.
        foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
            go.SendMessage("MessageReceiver", code, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// The categories and every leaf of them in tree order.
    /// </summary>
    void ReadCategories(List<CATEGORY_LEVEL> i_list, int i_code)
    {
        // The list of leaves is rebuilt from nothing on each answer, so leaves from an earlier
        // tree do not remain.
        ListCategoryLevel = i_list;
        ListProductCategory = new List<PRODUCT_CATEGORY>();
        AddLeaves(i_list);
        Broadcast(i_code);
    }

    void AddLeaves(List<CATEGORY_LEVEL> i_list)
    {
        foreach (CATEGORY_LEVEL category in i_list)
        {
            // Leaves are taken depth-first in tree order. For example, A with children A1 and A2,
            // followed by B, gives A1, A2, B.
            if (category.children == null || category.children.Count == 0)
                ListProductCategory.Add(new PRODUCT_CATEGORY { _cid = category.id, _name = category.categoryName });
            else
                AddLeaves(category.children);
        }
    }

    /// <summary>
    /// GET (or POST when data is given) BaseURL + path and read the JSON answer; an error gives an empty answer.
    /// </summary>
    void Request<T>(string i_path, byte[] i_data, System.Action<T> i_done) where T : new()
    {
        SignupToWWWHelper();
        _helper.StartCoroutine(Download(i_path, i_data, i_done));
    }

    IEnumerator Download<T>(string i_path, byte[] i_data, System.Action<T> i_done) where T : new()
    {
        // A plain GET when there is no data, and a POST of the raw bytes when there is.
        WWW www = i_data == null ? new WWW(BaseURL + i_path) : new WWW(BaseURL + i_path, i_data);
        yield return www;
        // On an error the callback still runs with a new, empty T, so lists are cleared and
        // broadcasts are still sent.
        T answer = new T();
        if (www.error != null)
            Debug.Log(www.error);
        else
            answer = MyJson.Read<T>(www.text);
        // Disposed before the callback runs, so the callback only sees the parsed answer.
        www.Dispose();
        i_done(answer);
    }
}
