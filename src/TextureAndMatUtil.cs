using UnityEngine;

using OpenCVForUnity;

/// <summary>
/// Texture And Mat util.
/// </summary>
static class TextureAndMatUtil {
    /// <summary>
    /// Resizes the tex.
    /// </summary>
    ///<param name="tex">Original Texture2D</param>
    public static Texture2D ResizeTexture (Texture2D tex) {
        // Halves both sides until each is at most 1024, keeping the aspect ratio; 3000x2000 gives
        // 1500x1000, then 750x500.
        int width = tex.width;
        int height = tex.height;
        while (width > 1024 || height > 1024) {
            width /= 2;
            height /= 2;
        }

        Texture2D tempImage = ResizeTextureByPixel (tex, width, height);
        return tempImage;
    }

    /// <summary>
    /// Resizes the tex.
    /// </summary>
    ///<param name="tex">Original Texture2D</param>
    /// <param name="maxWidth">max width.</param>
    /// <param name="maxHeight">max height.</param>
    public static Texture2D ResizeTextureByMaximum (Texture2D tex, int maxWidth, int maxHeight) {
        int width = tex.width;
        int height = tex.height;
        while (width > maxWidth || height > maxHeight) {
            width /= 2;
            height /= 2;
        }
        Texture2D tempImage = ResizeTextureByPixel (tex, width, height);
        return tempImage;
    }

    /// <summary>
    /// Resizes the tex.
    /// </summary>
    ///<param name="tex">Original Texture2D</param>
    /// <param name="width">width .</param>
    /// <param name="height">height.</param>
    public static Texture2D ResizeTextureByPixel (Texture2D tex, int width, int height) {
        Texture2D texResize = new Texture2D (width, height);
        // Pixels are copied as 3 channels, so alpha is dropped.
        Mat srcMat = new Mat (tex.height, tex.width, CvType.CV_8UC3);
        Mat dstMat = new Mat (height, width, CvType.CV_8UC3);
        Utils.texture2DToMat (tex, srcMat);
        Imgproc.resize (srcMat, dstMat, new OpenCVForUnity.Size (width, height));
        Utils.matToTexture2D (dstMat, texResize);
        srcMat.Dispose ();
        dstMat.Dispose ();

        return texResize;
    }

    /// <summary>
    /// TempImageをbyte配列に変換する.
    /// </summary>
    public static byte[] TempImageToBytesArray (Texture2D tempImage) {
        // The picture is shrunk to at most 1024 per side before PNG encoding to keep the data
        // small.
        Texture2D sendImage = ResizeTexture (tempImage);
        //TextureをPNGEncodeしてbyte配列にする.
        byte[] image_byte = sendImage.EncodeToPNG ();
        Object.Destroy (sendImage);
        return image_byte;
    }

}
