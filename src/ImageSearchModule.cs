using UnityEngine;

/// <summary>
/// Sends a picture to the server's image search; the products come back as messages 100 and 101.
/// </summary>
public class ImageSearchModule : MonoBehaviour
{
    public void RequestTempImageSearch(Texture2D tex)
    {
        DataManager.Instance().RequestImageSearch(TextureAndMatUtil.TempImageToBytesArray(tex));
    }
}
