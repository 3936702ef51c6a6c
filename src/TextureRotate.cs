using UnityEngine;

using OpenCVForUnity;

public class TextureRotate
{

    /// <summary>
    /// Rotates a texture by angle degrees about its centre into a new texture of the same size. For
    /// each target pixel, it walks a source coordinate along the rotated unit steps and copies the
    /// pixel found there. Corners that leave the frame are lost.
    /// </summary>
    public static Texture2D RotateTexture (Texture2D texture, float angle, FilterMode filterMode) {
        //はみ出す所は保存されない感じ

        //デフォルトのテクスチャーと同じサイズ  
        Vector2 size = new Vector2 (texture.width, texture.height);
        var tex = new Texture2D ((int) size.x, (int) size.y, texture.format, false, false);

        tex.filterMode = filterMode;

        Vector2 pos = Vector2.zero;
        pos.x = RotationX (angle, -size.x * 0.5f, -size.y * 0.5f) + (size.x * 0.5f + 0.5f);
        // At angle 0, the starting point is (0.5, -1), and the inner loop adds one step before
        // each read. So target (x,y) reads source (x,y).
        pos.y = RotationY (angle, -size.x * 0.5f, -size.y * 0.5f) + (size.y * 0.5f - 1f);

        for (float x = 0; x < size.x; x++) {
            Vector2 p = pos;
            for (float y = 0; y < size.y; y++) {
                //GetPixelはテクスチャの端から外れた場合、 
                //タイリング,クランプに関わらずテクスチャと
                //同じ色を2x2で拡大したものが戻り値になる(?)
                p.x += RotationX (angle, 0, 1);
                p.y += RotationY (angle, 0, 1);
                Color color = texture.GetPixel ((int) p.x, (int) p.y);
                tex.SetPixel ((int) Mathf.Floor (x), (int) Mathf.Floor (y), color);
            }
            pos.x += RotationX (angle, 1, 0);
            pos.y += RotationY (angle, 1, 0);
        }
        tex.Apply ();
        return tex;
    }

    static float RotationY (float angle, float x, float y) {
        float cos = Mathf.Cos (angle / 180 * 3.1415927f);
        float sin = Mathf.Sin (angle / 180 * 3.1415927f);
        // RotationX and RotationY return the x and y parts of the vector (x,y) after it is rotated
        // by angle degrees.
        return x * sin + y * cos;
    }

    static float RotationX (float angle, float x, float y) {
        float cos = Mathf.Cos (angle / 180 * 3.1415927f);
        float sin = Mathf.Sin (angle / 180 * 3.1415927f);
        return x * cos + y * -sin;
    }

}
