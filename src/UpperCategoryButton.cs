/*
 * An expandable category node that shows or hides its child buttons. Each toggle swaps the plus or
 * minus icon, sets every child's active state, closes any open nested UpperCategoryButton children
 * when closing, and changes the manager's panel height by the child count times buttonHeight.
 * Start must have run to find the icon, and ProductCategoryManager must be set before the first
 * toggle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 상위 카테고리 버튼 관리 클래스
/// </summary>
public class UpperCategoryButton : MonoBehaviour
{
    List<Button> childrenButton = new List<Button>();
    bool isSuperUpper = false;
    bool isOpen = false;
    /// <summary>
    /// The default of 50 is replaced by the manager's ButtonHeight when a non-null manager is
    /// assigned.
    /// </summary>
    int buttonHeight = 50;
    private UpperCategoryButton upperCategory;
    CATEGORY_LEVEL categoryInfo;
    CategoryButtonManager productCategoryManager;
    public Sprite plus, minus; //이미지변경 sprite
    Image pm;

    void Start()
    {
        Image[] imgs = GetComponentsInChildren<Image>(true);
        // The search includes inactive objects, and the second Image found is taken as the icon,
        // so the hierarchy needs at least two Images.
        pm = imgs[1]; //두번째 이미지 = pm 이미지
        pm.gameObject.SetActive(true);
        pm.sprite = plus; //pm 이미지 + 변경
    }

    /// <summary>
    /// 버튼 활성화 처리
    /// </summary>
    public void OnClick()
    {
        OpenCloseToggle(!IsOpen);
    }

    private void OpenCloseToggle(bool open)
    {
        if (open) //if 하위카테고리 표시일때
          pm.sprite = minus; //이미지 - 변경
        else
            pm.sprite = plus; //이미지 + 변경

        foreach (Button button in childrenButton)
        {
            button.gameObject.SetActive(open);
            UpperCategoryButton uppercategorybutton = button.GetComponent<UpperCategoryButton>();
            if (uppercategorybutton != null)    //자식에 상위 버튼이 남아있으면
            {
                // An open nested child closes itself first and removes its own rows. With 3
                // children, one of them open with 2, closing removes 100 and then 150.
                if (!open && uppercategorybutton.IsOpen)    //부모를 닫는건데 자식이 열려있다면
                {
                    uppercategorybutton.Close();    //자식도 닫는다
                }
            }
        }

        // Opening a node with 4 children and a height of 50 grows the panel by 200.
        int mul = open ? 1 : -1;
        ProductCategoryManager.ChangePanelHeight(mul * childrenButton.Count * buttonHeight);
        // IsOpen is updated last, so nested children still report their old state while the loop
        // checks them.
        IsOpen = open;
    }

    public void Open()
    {
        OpenCloseToggle(true);
    }

    public void Close()
    {
        OpenCloseToggle(false);
    }

    public List<Button> ChildrenButton
    {
        get
        {
            return childrenButton;
        }

        set
        {
            childrenButton = value;
        }
    }

    public CATEGORY_LEVEL CategoryInfo
    {
        get { return categoryInfo; }
        set { categoryInfo = value; }
    }

    public bool IsSuperUpper
    {
        get { return isSuperUpper; }
        set { isSuperUpper = value; }
    }

    public CategoryButtonManager ProductCategoryManager
    {
        // The getter is private, so only this class can read the manager.
        private get
        {
            return productCategoryManager;
        }

        set
        {
            productCategoryManager = value;
            // Unity's bool check on the object skips a null or destroyed manager and keeps the
            // current buttonHeight.
            if (productCategoryManager)
            {
                buttonHeight = productCategoryManager.ButtonHeight;
            }
        }
    }

    public bool IsOpen
    {
        get
        {
            return isOpen;
        }

        // The setter is private, so the state changes only through OpenCloseToggle, which keeps
        // the icon, child visibility and panel height in step.
        private set
        {
            isOpen = value;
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
}
