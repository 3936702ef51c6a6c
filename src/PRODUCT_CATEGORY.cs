/// <summary>
/// A leaf category (an element of DataManager.ListProductCategory).
/// </summary>
public class PRODUCT_CATEGORY
{
    public int _cid;
    public string _name;
}
