/*
 * Resizes a texture in place, making the resized copy before tex.Resize, because Texture2D.Resize
 * leaves the pixels undefined.
 */
using UnityEngine;

/// <summary>
/// Resizes textures in place.
/// </summary>
public static class TextureScale
{
    public static void Bilinear(Texture2D tex, int width, int height)
    {
        Texture2D resized = TextureAndMatUtil.ResizeTextureByPixel(tex, width, height);
        tex.Resize(width, height);
        tex.SetPixels(resized.GetPixels());
        tex.Apply();
    }
}
