using System.Collections.Generic;

/// <summary>
/// A product category as the server sends it; children are its sub-categories (empty for a leaf).
/// </summary>
public class CATEGORY_LEVEL
{
    public int id;
    public string categoryName;
    public List<CATEGORY_LEVEL> children;
}
