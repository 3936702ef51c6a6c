/*
 * A leaf category button that, when clicked, loads its category's pictures and mirrors the click
 * in a second manager. In simulation layer-matching mode, a click that is not from a direct button
 * first switches the manager's upper category if needed, then changes the layer. Every click then
 * requests a product or fabric picture list for categoryInfo.id, calls LoadCategory on the
 * manager, and clicks the button with the same name in AnotherCategoryManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class TerminalCategoryButton : MonoBehaviour
{
    int id;
    private CATEGORY_LEVEL categoryInfo;
    private UpperCategoryButton upperCategory;
    CategoryButtonManager categoryManager;
    CategoryButtonManager anotherCategoryManager;
    string defaultCategoryName = "Sample";

    public CATEGORY_LEVEL CategoryInfo
    {
        get { return categoryInfo; }
        set { categoryInfo = value; }
    }

    public CategoryButtonManager CategoryManager
    {
        get
        {
            return categoryManager;
        }

        set
        {
            categoryManager = value;
        }
    }

    /// <summary>
    /// Name reads categoryInfo, so CategoryInfo must be set before OnClick or any name lookup.
    /// </summary>
    public string Name
    {
        get
        {
            return categoryInfo.categoryName;
        }
    }

    public CategoryButtonManager AnotherCategoryManager
    {
        get
        {
            return anotherCategoryManager;
        }

        set
        {
            anotherCategoryManager = value;
        }
    }

    public int Id
    {
        get
        {
            return id;
        }

        set
        {
            id = value;
        }
    }

    public UpperCategoryButton UpperCategory
    {
        get
        {
            return upperCategory;
        }

        set
        {
            upperCategory = value;
        }
    }

    /// <summary>
    /// 버튼 활성화
    /// </summary>
    public void OnClick(bool fromDirectButton = false)
    {
        if(categoryManager.kindOfCategory == CategoryButtonManager.KindOfCategory.SIMULATION)
        { 
            if(categoryManager.IsLayerMatchingMode)
            {
                // A direct-button click skips only the upper-category and layer switching; it
                // still requests pictures and loads the category below.
                if(!fromDirectButton)
                {
                    if(categoryManager.RecentUpperCategory == null)
                        categoryManager.ChangeUpperCategory(upperCategory);
                    else
                    {
                        // CategoryInfo values are compared rather than button references, so
                        // another button with the same upper category does not cause a switch.
                        if(categoryManager.RecentUpperCategory.CategoryInfo != upperCategory.CategoryInfo)
                            categoryManager.ChangeUpperCategory(upperCategory);
                    }
                    categoryManager.ChangeLayer(categoryInfo);
                }
            }
        }

        if(categoryManager.kindOfCategory == CategoryButtonManager.KindOfCategory.SIMULATION)
            DataManager.Instance().RequestProductPictureList(categoryInfo.id);
        else if(categoryManager.kindOfCategory == CategoryButtonManager.KindOfCategory.FABRIC)
            DataManager.Instance().RequestFabricPictureList(categoryInfo.id, 3);
        categoryManager.LoadCategory(Name);

        // The mirrored button is found by categoryName and clicked with fromDirectButton false.
        if(anotherCategoryManager != null)
        {
            TerminalCategoryButton touchedButton = anotherCategoryManager.FindTerminalCategoryButtonByNameOrNull(Name);
            if(touchedButton)
                touchedButton.OnClick(); // 같은 동작 실행
        }
    }
}
