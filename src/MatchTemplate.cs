/*
 * Finds the places where a template texture appears in a source texture and outlines each one.
 * Find turns both textures into grayscale Mats and draws a template-sized outline at the centre of
 * a copy of the gray source. It scores that copy against the template with normalized
 * cross-correlation, then takes peaks one at a time and keeps those scoring between minSimilarity
 * and maxSimilarity. The best 30 are framed on the color source, and the result is stored in
 * resultTexture.
 */
using UnityEngine;
using System.Collections.Generic;

using OpenCVForUnity;
using System.Collections;

public class MatchTemplate : MonoBehaviour {

    //マッチング率の基準値.
    static float minSimilarity = 0.5f;
    static float maxSimilarity = 1.0f;

    //枠線の太さ.
    static int lineThickness = 2;

    //座標の個数を合わせる為の定数(0だと座標の個数を合わせない).
    static int step = 0;

    //見つかった情報.
    private struct HighPos {
        public Vector2 pos;
        public double value;
    }

    //見つかった情報をValue値でソートする為の定義.
    class HighPosSort : IComparer<HighPos> {
        public int Compare (HighPos a, HighPos b) {
            return b.value.CompareTo (a.value);
        }
    }
    //登録したテンプレートの画像.
    public Texture2D texture;
    public Texture2D resultTexture;

    //テンプレートマッチング.
    public IEnumerator Find (Texture2D source, Texture2D target) {
        Mat img = new Mat (source.height, source.width, CvType.CV_8UC3);
        Utils.texture2DToMat (source, img);
        Mat tpl = new Mat (target.height, target.width, CvType.CV_8UC3);
        Utils.texture2DToMat (target, tpl);
        Mat grayImg = new Mat ();
        Imgproc.cvtColor (img, grayImg, Imgproc.COLOR_BGR2GRAY);
        Mat grayTpl = new Mat ();
        Imgproc.cvtColor (tpl, grayTpl, Imgproc.COLOR_BGR2GRAY);
        // The centre box is the template size grown by step on each side, using integer halves: a
        // 640x480 source, a 100x60 template and step 0 give corners (270,210) and (370,270).
        int left = (int) Mathf.Floor (img.cols () / 2 - (tpl.cols () / 2) - step);
        int top = (int) Mathf.Floor (img.rows () / 2 - (tpl.rows () / 2) - step);
        int right = (int) Mathf.Floor (img.cols () / 2 + (tpl.cols () / 2) + step);
        int bottom = (int) Mathf.Floor (img.rows () / 2 + (tpl.rows () / 2) + step);
        Mat mask = Mat.zeros (img.rows (), img.cols (), CvType.CV_8U);
        OpenCVForUnity.Rect masterRect = new OpenCVForUnity.Rect (new Point (left, top), new Point (right, bottom));
        Imgproc.rectangle (mask, masterRect.tl (), masterRect.br (), new Scalar (255), lineThickness);
        Mat grayMasterImg = grayImg.clone ();
        Imgproc.rectangle (grayMasterImg, masterRect.tl (), masterRect.br (), new Scalar (255), lineThickness);
        Mat ccoeffMat = new Mat ();
        // Each score cell is the template placed with its top-left corner there, so the map is
        // (W-w+1) by (H-h+1) and every peak location is a top-left corner.
        Imgproc.matchTemplate (grayMasterImg, grayTpl, ccoeffMat, Imgproc.TM_CCORR_NORMED);
        float threshold = minSimilarity;
        float maxThreshold = maxSimilarity;
        Core.MinMaxLocResult rect = Core.minMaxLoc (ccoeffMat);
        List<HighPos> highPosList = new List<HighPos> ();
        // HighPos is a struct, so reusing this one variable is fine: each Add stores a copy of its
        // current fields.
        HighPos highPos = new HighPos ();
        if (threshold <= (float)rect.maxVal && (float)rect.maxVal <= maxThreshold) {
            highPos.pos = new Vector2 ((float)(rect.maxLoc.x), (float)(rect.maxLoc.y));
            highPos.value = rect.maxVal;
            highPosList.Add (highPos);
        }
        //登録したテンプレートが見つかる限り、ループする.
        while (threshold <= (float)rect.maxVal && (float)rect.maxVal <= 1) {
            //座標が重なる場合を除く.
            Imgproc.rectangle (ccoeffMat, new Point (rect.maxLoc.x - 5, rect.maxLoc.y - 5), new Point (rect.maxLoc.x + 5, rect.maxLoc.y + 5), new Scalar (0), Core.FILLED, 8, 0);
            // With the previous peak's 11x11 square zeroed (maxLoc ±5), this finds the next best
            // location; once its score drops below minSimilarity the loop ends.
            rect = Core.minMaxLoc (ccoeffMat);
            if (threshold <= (float)rect.maxVal && (float)rect.maxVal <= maxThreshold) {
                highPos.pos = new Vector2 ((float)(rect.maxLoc.x), (float)(rect.maxLoc.y));
                highPos.value = rect.maxVal;
                highPosList.Add (highPos);
            }
        }

        Texture2D texture = new Texture2D (source.width, source.height);
        Mat resultMat = new Mat (source.width, source.height, CvType.CV_8UC3);
        //総数.
        int count = 0;
        List<Vector2> templatePos = new List<Vector2> ();
        List<float> templateValue = new List<float> ();
        List<float> rate = new List<float> ();
        //見つかった座標をValue値でソートして一番高い箇所の座標を表示する.
        highPosList.Sort (delegate (HighPos c1, HighPos c2) {
            // Comparing c2 to c1 gives descending order, so the list starts with the strongest
            // match.
            return c2.value.CompareTo (c1.value);
        });
        foreach (HighPos p in highPosList) {
            // Only the first 30 entries of the sorted list, the highest scores, are framed; the
            // rest are passed over.
            if (count < 30) {
                templatePos.Add (p.pos);
                templateValue.Add ((float) (p.value));
                //スクリーン画像に登録したテンプレートが見つかった箇所に四角を書く.
                Imgproc.rectangle (img, new Point (p.pos.x, p.pos.y), new Point (p.pos.x + tpl.cols (), p.pos.y + tpl.rows ()), new Scalar (255, 0, 0), 2);
                count++;
            }
        }
        
        //描写情報をOutputする.
        Utils.matToTexture2D (img, texture);
        // Find does all its work before its single yield, so resultTexture holds the framed
        // picture once the coroutine's first step has run.
        resultTexture = texture;
        yield return null;
    }
}
