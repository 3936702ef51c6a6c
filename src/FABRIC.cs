/// <summary>
/// A fabric that the simulation paints a product with.
/// </summary>
public class FABRIC
{
    public int _id;
    public string _name;
    public string _image_url;
}
