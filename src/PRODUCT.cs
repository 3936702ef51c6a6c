/// <summary>
/// A product picture: the full picture and its thumbnail, as addresses under the server.
/// </summary>
public class PRODUCT
{
    public int _id;
    public string _name;
    public string _thumb_url;
    public string _image_url;
}
