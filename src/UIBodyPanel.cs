/*
 * Builds and drives the product browsing panel from DataManager data. Initialize requests the
 * category list, and MessageReceiver reacts to numeric messages. Codes 300 and 302 build the
 * category and tag buttons. Codes 100 and 101 each set one of two static flags, and once both are
 * set BothProductListReadComplete rebuilds the two-column product grid, picks a default product
 * and starts thumbnail downloads. A tag click clears the grid, shows a loading overlay and
 * requests a new picture list, which starts the same cycle again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBodyPanel : MonoBehaviour
{
    public GameObject _prefProductButton;
    public GameObject _prefTagButton;

    public GameObject _parentList;
    public UISimulation _uiSimulation;

    public GameObject _cursorObj;
    public ScrollRect _scrollRect;
    public Image _imageMask;
    public GameObject _parentTagButton;

    bool folderLoad = false;

    public GameObject prevTagButton;
    public bool categoryLoad;
    public bool test;
    bool productLoaded = false;
    /// <summary>
    /// These flags are static, so they are shared by every UIBodyPanel; both are reset together
    /// after a combined rebuild.
    /// </summary>
    static bool _productReadComplete;
    static bool _productBackReadComplete;

    public bool ProductLoaded { get => productLoaded; set => productLoaded = value; }

    bool initialize = false;
    bool isalreadyLoad = false;

    /// <summary>
    /// Buttons are added in creation order, so index i matches ListProduct[i] for
    /// ClickProductButton; the list is cleared before each rebuild.
    /// </summary>
    List<Button> productButtons = new List<Button>();

    public GameObject LoadingPrefab;

    public UIPanelCategory Category;

    public CategoryButtonManager categoryManager;

    void Start()
    {
        Initialize();
    }
    /// <summary>
    /// 메인 카테고리 선택시 무조건 첫번째로 선택된 제품을 보여주도록 초기화해줌
    /// </summary>
    public void Initialize(bool isLayerMatchingMode = false)
    {
        ProductLoaded = false;

        // The mode is stored on categoryManager, where TerminalCategoryButton.OnClick reads it to
        // decide whether to switch layers.
        categoryManager.IsLayerMatchingMode = isLayerMatchingMode;

        _cursorObj.SetActive(false);
        if (!isLayerMatchingMode)
            DataManager.Instance().RequestProductAllCategories();
        else
            DataManager.Instance().RequestLayerMatchingProductAllCategories();

        // Scrolling stays off until OnMoveFinished(true) turns it on.
        _scrollRect.enabled = false;
    }

    void CreateTagButton(int i_index, string i_name)
    {
        GameObject go = Instantiate(_prefTagButton);
        go.transform.SetParent(_parentTagButton.transform);
        go.transform.localScale = Vector3.one;
        // Tags stack downward 120 units apart: index 0 sits at y 0 and index 2 at y -240.
        go.transform.localPosition = new Vector3(0, -120 * i_index);

        Button button = go.GetComponent<Button>();
        // The lambda captures this call's i_index, so each tag button passes its own index.
        button.onClick.AddListener(() => { OnClickTag(i_index); });

        Text text = go.GetComponentInChildren<Text>();
        text.text = i_name;
    }

    void CreateTagButtons()
    {
        // The loop runs backwards because DestroyImmediate removes a child at once and shifts the
        // indices of the children after it.
        for (int i = _parentTagButton.transform.childCount - 1; i >= 0; i--) DestroyImmediate(_parentTagButton.transform.GetChild(i).gameObject);
        for (int i = 0; i < DataManager.Instance().ListProductCategory.Count; i++)
            CreateTagButton(i, DataManager.Instance().ListProductCategory[i]._name);
    }

    void CreateProductButton(int i_index, PRODUCT i_product)
    {
        GameObject go = Instantiate(_prefProductButton);
        go.transform.SetParent(_parentList.transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = productPosition(i_index);

        Button button = go.GetComponent<Button>();
        // The URL and both ids are captured now; ListProductBack needs at least as many entries as
        // ListProduct, or the indexing throws.
        string productImageUrl = DataManager.Instance().GetProductImageURL(i_index);

        int productId = DataManager.Instance().ListProduct[i_index]._id;
        int productBackId = DataManager.Instance().ListProductBack[i_index]._id;

        button.onClick.AddListener(() => { OnClickProduct(i_index, productId, productBackId, productImageUrl); });

        productButtons.Add(button);
    }

    public void ClearAllProductButton()
    {
        Button[] buttons = _parentList.GetComponentsInChildren<Button>();
        foreach (Button button in buttons)
        {
            Destroy(button.gameObject);
        }
    }

    Vector3 productPosition(int i_index)
    {
        // Two-column grid: even indices get x -144 and odd ones x 145, and each row of two is 406
        // lower. Index 3 gives row 1, so (145, -646).
        var x = (i_index % 2 == 0) ? -144 : 145;

        return new Vector3(x, -240 - (406 * (i_index / 2)));
    }

    /// <summary>
    /// 제품 이미지 로딩
    /// </summary>
    IEnumerator LoadProductImage()
    {
        // Downloads run one after another, and the loop stops early once i passes the number of
        // grid children.
        int count = DataManager.Instance().ListProduct.Count;
        for (int i = 0; i < count; i++)
        {
            if (i >= _parentList.transform.childCount)
                yield break;

            Transform porductTransform = _parentList.transform.GetChild(i);
            if (porductTransform != null)
            {
                if (porductTransform.childCount > 0)
                {
                    var product = DataManager.Instance().ListProduct[i];
                    WWW www = new WWW(DataManager.BaseURL + product._thumb_url);
                    yield return www;

                    // The child is fetched again after the wait because the grid may have been
                    // rebuilt while the download ran.
                    porductTransform = _parentList.transform.GetChild(i);
                    var localProdutImage = porductTransform.GetChild(0).GetComponent<Image>();
                    if (localProdutImage != null)
                    {
                        localProdutImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                    }

                    Transform child = null;
                    if (porductTransform != null) child = porductTransform.transform.Find("Loading");
                    if (child != null) Destroy(child.gameObject);

                    DestroyImmediate(www.texture);
                    www.Dispose();
                    Resources.UnloadUnusedAssets();
                }
            }
        }
    }

    void LoadProduct()
    {
        int count = DataManager.Instance().ListProduct.Count;
        for (int i = 0; i < count; i++)
        {
            // Unlike LoadProductImage, this starts one coroutine per product at once, so the
            // downloads overlap.
            StartCoroutine(LoadProductLikeAsync(i));
        }
    }

    IEnumerator LoadProductLikeAsync(int ia)
    {
        if (ia >= _parentList.transform.childCount)
            yield break;

        Transform porductTransform = _parentList.transform.GetChild(ia);
        if (porductTransform != null)
        {
            if (porductTransform.childCount > 0)
            {
                var product = DataManager.Instance().ListProduct[ia];
                WWW www = new WWW(DataManager.BaseURL + product._thumb_url);
                yield return www;

                // The button was destroyed (another tag) while waiting.
                if (porductTransform == null)
                {
                    www.Dispose();
                    yield break;
                }
                // Child 0 of a product button is expected to hold the thumbnail Image.
                var localProdutImage = porductTransform.GetChild(0).GetComponent<Image>();
                if (localProdutImage != null)
                {
                    localProdutImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                }

                Transform child = null;
                if (porductTransform != null) child = porductTransform.transform.Find("Loading");
                // The per-button "Loading" child is removed once its thumbnail has arrived.
                if (child != null) Destroy(child.gameObject);

                DestroyImmediate(www.texture);
                www.Dispose();
                Resources.UnloadUnusedAssets();
            }
        }
    }

    public void OnMoveFinished(bool i_isOpen)
    {
        // Scrolling is enabled only while the panel reports itself open.
        _scrollRect.enabled = i_isOpen;
    }

    /// <summary>
    /// 태그(카테고리) 버튼 클릭 시 해당 카테고리의 제품 목록을 요청함
    /// </summary>
    public void OnClickTag(int i_index)
    {
        // An index of -1 reloads the category at ProductPictureIndex and skips both the same-tag
        // check and the loaded check.
        if (i_index != -1)
        {
            GameObject newTagButton = _parentTagButton.transform.GetChild(i_index).gameObject;

            // Clicking the current tag does nothing, and a different tag is ignored while
            // _uiSimulation.isProductLoaded is false.
            if (prevTagButton == newTagButton)
            {
                return;
            }
            else
            {
                if (_uiSimulation.isProductLoaded)
                {
                    _uiSimulation.IsLoadingProduct = true;
                }
                else
                {
                    return;
                }
            }
        }

        isalreadyLoad = false;
        _uiSimulation.FlipButton.SetActive(false);

        // The cursor may sit inside _parentList after a rebuild, so it is moved out before the
        // list's children are destroyed.
        _cursorObj.transform.SetParent(transform);
        _cursorObj.SetActive(false);

        // A single overlay named "Loading" is reused if present; BothProductListReadComplete
        // removes it.
        Transform loadingObj = transform.Find("Loading");
        if (loadingObj == null)
        {
            loadingObj = Instantiate<GameObject>(LoadingPrefab).transform;
            loadingObj.name = "Loading";
            loadingObj.SetParent(transform);
            loadingObj.localScale = Vector3.one;
            loadingObj.localPosition = Vector3.zero;
        }

        // 기존 버튼 삭제
        foreach (Transform child in _parentList.transform)
        {
            Destroy(child.gameObject);
        }

        // folderLoad makes the next rebuild auto-select the first product whatever _exString
        // holds, and it is passed to _uiSimulation.OnClickProduct.
        folderLoad = true;
        if (i_index != -1)
        {
            DataManager.Instance().RequestProductPictureList(DataManager.Instance().ListProductCategory[i_index]._cid);
        }
        else
        {
            DataManager.Instance().RequestProductPictureList(DataManager.Instance().ProductPictureIndex);
        }

        // 변경된 버튼 초기화
        GameObject newButton = _parentTagButton.transform.GetChild(DataManager.Instance().ProductPictureIndex).gameObject;
        // The label and prevTagButton come from the tag at DataManager's ProductPictureIndex, not
        // directly from i_index.
        Category.Label.text = newButton.GetComponentInChildren<Text>().text;
        prevTagButton = newButton;

        Category.ScrollView.Close();
    }

    public void OnClickProduct(int i_index, int productId, int productBackId, string imageUrl)
    {
        // 인덱스 예외 처리
        if (i_index >= _parentList.transform.childCount)
            return;

        //root / buttonclickevent / uiproductButton / onclickproduct()
        _uiSimulation.OnClickProduct(i_index, folderLoad, imageUrl, productId, productBackId);
        // make mask
        _imageMask.color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// 제품 클릭 시 커서 이동
    /// </summary>
    public void SetCursor(int index)
    {
        // The cursor goes to the same grid spot as the product button because both use
        // productPosition and the cursor is parented into _parentList.
        _cursorObj.SetActive(true);
        _cursorObj.transform.localPosition = productPosition(index);
    }

    void BothProductListReadComplete()
    {
        // 로딩 객체를 없앰
        Transform loadingObj = transform.Find("Loading");
        if (loadingObj != null) Destroy(loadingObj.gameObject);

        // Product Initialize
        int productCount = DataManager.Instance().ListProduct.Count;

        // With no products, only the loading flag is cleared; the grid and cursor are left as they
        // are.
        if (productCount <= 0)
        {
            _uiSimulation.IsLoadingProduct = false;
            return;
        }

        // 제품 크기 조정
        var rectTransform = _parentList.GetComponent<RectTransform>();
        // Rows round up, so 5 products give 3 rows and a height of 480*3+140 = 1580.
        int row = (productCount + 1) / 2;
        rectTransform.sizeDelta = new Vector2(600, 480 * row + 140);

        _cursorObj.transform.SetParent(transform);
        _cursorObj.SetActive(false);
        productButtons.Clear();

        // 기존 제품 버튼 삭제
        foreach (Transform child in _parentList.transform)
        {
            Destroy(child.gameObject);
        }

        // 새제품 버튼 생성
        int index = 0;
        foreach (var item in DataManager.Instance().ListProduct)
        {
            CreateProductButton(index, item);
            ++index;
        }

        _parentList.GetComponent<RectTransform>().anchoredPosition = Vector2.zero; // 스크롤뷰 포지션 초기화

        // As the last sibling, the cursor is drawn on top of the product buttons.
        _cursorObj.transform.SetParent(_parentList.transform);
        _cursorObj.transform.SetAsLastSibling();

        // defaultClickButtonIndex is used once and then reset to -1.
        if (DataManager.Instance().defaultClickButtonIndex != -1)
        {
            ClickProductButton(DataManager.Instance().defaultClickButtonIndex);
            DataManager.Instance().defaultClickButtonIndex = -1;
        }

        // The first product is auto-selected when the load came from a tag click or when _exString
        // lacks "ProductMore, ". ProductLoaded blocks this from repeating until Initialize resets
        // it.
        if (folderLoad
            || !SceneChanger.Instance()._exString.Contains("ProductMore, "))
        {
            if (!ProductLoaded)
            {
                SetCursor(0);
                OnClickProduct(0, DataManager.Instance().ListProduct[0]._id, DataManager.Instance().ListProductBack[0]._id, DataManager.Instance().GetProductImageURL(0));
                ProductLoaded = true;
            }
            folderLoad = false;
        }
        LoadProduct();

        _uiSimulation.IsLoadingProduct = false;
    }

    public void ClickProductButton(int index)
    {
        // Invoking onClick runs the lambda from CreateProductButton with its captured ids; index
        // must be within productButtons.
        productButtons[index].onClick.Invoke();
    }

    /// <summary>
    /// 버튼 id 체크 (LayerMatchingState.cs 연동 구조)
    /// </summary>
    public bool IsMatchedProductButton(int index, int id)
    {
        // An index past the end returns false instead of throwing.
        if (DataManager.Instance().ListProduct.Count <= index)
            return false;

        return DataManager.Instance().ListProduct[index]._id == id;
    }

    public void MessageReceiver(int msg)
    {
        switch (msg)
        {
            // Whichever of 100 and 101 arrives second triggers the rebuild; the order does not
            // matter.
            case 100:
                _productReadComplete = true;
                if (_productBackReadComplete && !isalreadyLoad)
                {
                    initialize = true;
                    BothProductListReadComplete();
                    _productReadComplete = false;
                    _productBackReadComplete = false;
                }
                break;
            case 101:
                _productBackReadComplete = true;
                if (_productReadComplete && !isalreadyLoad)
                {
                    initialize = true;
                    BothProductListReadComplete();
                    _productReadComplete = false;
                    _productBackReadComplete = false;
                }
                break;
            // 302 runs the same steps as 300.
            case 300:
                categoryManager.MakeCategoryButton();
                CreateTagButtons();
                categoryLoad = true;
                break;
            case 302:
                categoryManager.MakeCategoryButton();
                CreateTagButtons();
                categoryLoad = true;
                break;
            default:
                break;
        }
    }

    void Update()
    {

    }
}
