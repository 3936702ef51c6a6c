using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the category tree that DataManager holds as Upper/Terminal category buttons.
/// </summary>
public class CategoryButtonManager : MonoBehaviour
{
    public enum KindOfCategory { SIMULATION, FABRIC }
    public KindOfCategory kindOfCategory;
    public GameObject UpperButtonPrefab, TerminalButtonPrefab;
    public Transform Content;
    public RectTransform Panel;
    public Text CategoryLabel;
    /// <summary>
    /// A SIMULATION manager may mirror its taps onto a FABRIC one (one way only).
    /// </summary>
    public CategoryButtonManager AnotherCategoryManager;
    public int ButtonHeight = 100;

    List<GameObject> buttons = new List<GameObject>();

    public bool IsLayerMatchingMode { get; set; }
    public UpperCategoryButton RecentUpperCategory { get; private set; }
    public CATEGORY_LEVEL CurrentLayer { get; private set; }

    /// <summary>
    /// Replaces the old buttons; only the roots show, so the panel is that many buttons high.
    /// </summary>
    public void MakeCategoryButton()
    {
        foreach (GameObject button in buttons)
            Destroy(button);
        buttons.Clear();
        RecentUpperCategory = null;
        List<CATEGORY_LEVEL> roots = DataManager.Instance().ListCategoryLevel;
        foreach (CATEGORY_LEVEL root in roots)
            MakeButton(root, null);
        Panel.sizeDelta = new Vector2(Panel.sizeDelta.x, roots.Count * ButtonHeight);
        if (AnotherCategoryManager != null)
            AnotherCategoryManager.MakeCategoryButton();
    }

    /// <summary>
    /// An upper button for a category with children (its children hidden under it), else a terminal one.
    /// </summary>
    Button MakeButton(CATEGORY_LEVEL category, UpperCategoryButton upper)
    {
        bool isUpper = category.children != null && category.children.Count > 0;
        GameObject go = Instantiate(isUpper ? UpperButtonPrefab : TerminalButtonPrefab);
        go.transform.SetParent(Content);
        go.transform.localScale = Vector3.one;
        go.GetComponentInChildren<Text>().text = category.categoryName;
        buttons.Add(go);
        Button button = go.GetComponent<Button>();
        if (isUpper)
        {
            UpperCategoryButton u = GetOrAdd<UpperCategoryButton>(go);
            u.CategoryInfo = category;
            u.ProductCategoryManager = this;
            u.IsSuperUpper = upper == null;
            u.UpperCategory = upper;
            button.onClick.AddListener(u.OnClick);
            foreach (CATEGORY_LEVEL child in category.children)
            {
                Button childButton = MakeButton(child, u);
                childButton.gameObject.SetActive(false);
                u.ChildrenButton.Add(childButton);
            }
        }
        else
        {
            TerminalCategoryButton t = GetOrAdd<TerminalCategoryButton>(go);
            t.CategoryInfo = category;
            t.CategoryManager = this;
            t.AnotherCategoryManager = AnotherCategoryManager;
            t.UpperCategory = upper;
            t.Id = category.id;
            button.onClick.AddListener(() => t.OnClick(true));
        }
        return button;
    }

    static T GetOrAdd<T>(GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        return component != null ? component : go.AddComponent<T>();
    }

    public void ChangePanelHeight(int delta)
    {
        Panel.sizeDelta += new Vector2(0, delta);
    }

    /// <summary>
    /// Closes the recent upper category if it is another one and not above this one, and opens this one.
    /// </summary>
    public void ChangeUpperCategory(UpperCategoryButton upper)
    {
        bool isAbove = false;
        for (UpperCategoryButton u = upper; u != null; u = u.UpperCategory)
            isAbove |= u == RecentUpperCategory;
        if (RecentUpperCategory != null && !isAbove && RecentUpperCategory.IsOpen)
            RecentUpperCategory.Close();
        if (!upper.IsOpen)
            upper.Open();
        RecentUpperCategory = upper;
    }

    public void ChangeLayer(CATEGORY_LEVEL category)
    {
        CurrentLayer = category;
    }

    public void LoadCategory(string name)
    {
        if (CategoryLabel != null)
            CategoryLabel.text = name;
    }

    public TerminalCategoryButton FindTerminalCategoryButtonByNameOrNull(string name)
    {
        foreach (GameObject go in buttons)
        {
            TerminalCategoryButton t = go.GetComponent<TerminalCategoryButton>();
            if (t != null && t.Name == name)
                return t;
        }
        return null;
    }
}
