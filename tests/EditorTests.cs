/*
 * Tests the photo editor. A shot with a known pattern is opened with a four-corner quad, and Next
 * flattens the quad into a clip and then into the final texture. The results are checked by
 * sampling colours at known spots. Other tests outline a template found in the clip and order
 * search results by the picture's mean colour. Pixel checks convert rows counted from the top into
 * GetPixel rows counted from the bottom.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EditorTests : TestBase
{
	static readonly Color R = new Color(1, 0, 0), G = new Color(0, 1, 0), B = new Color(0, 0, 1), Y = new Color(1, 1, 0);

	/// <summary>
	/// FLAT is entered without being remembered and EDITOR with it, so the last Back in the first
	/// test lands on FLAT. One frame runs before the screen is built from the shot's size and the
	/// corner coordinates, and one after.
	/// </summary>
	static UIEditor Open(Texture2D shot, float[] quad)
	{
		DataManager.Instance().SetShotTexture(shot);
		SceneChanger.Instance().ChangeScene(SceneChanger.SCENE.FLAT, false);
		SceneChanger.Instance().ChangeScene(SceneChanger.SCENE.EDITOR);
		Host.RunFrame();
		var ui = Screens.Editor(new Vector2(shot.width, shot.height), quad);
		Host.RunFrame();
		return ui;
	}

	internal static void Near(Color e, Color a)
	{
		// Alpha is not compared. The three channel differences must add up to less than 0.1, and a
		// failure reports the actual channels.
		Assert.True(Mathf.Abs(e.r - a.r) + Mathf.Abs(e.g - a.g) + Mathf.Abs(e.b - a.b) < 0.1f, a.r + "," + a.g + "," + a.b);
	}

	// The outline of the box at (x, y) (y from the top), w x h, is red at its edges' middles.
	internal static void Box(Texture2D t, int x, int y, int w, int h)
	{
		// Checks the midpoints of the top, bottom, left and right edges. For example, Box(result,
		// 14, 98, 28, 28) on a 160-high texture checks (28, 98), which GetPixel reads at row 160 -
		// 1 - 98 = 61.
		foreach (var (px, py) in new[] { (x + w / 2, y), (x + w / 2, y + h), (x, y + h / 2), (x + w, y + h / 2) })
			Near(R, t.GetPixel(px, t.height - 1 - py));
	}

	static void Quarters(Texture2D t)
	{
		// GetPixel counts rows from the bottom, so h*3/4 samples the upper half: red top left,
		// green top right, blue bottom left, yellow bottom right.
		int w = t.width, h = t.height;
		Near(R, t.GetPixel(w / 4, h * 3 / 4));
		Near(G, t.GetPixel(w * 3 / 4, h * 3 / 4));
		Near(B, t.GetPixel(w / 4, h / 4));
		Near(Y, t.GetPixel(w * 3 / 4, h / 4));
	}

	/// <summary>
	/// Takes the handle positions, which are compared whole with the positions stored for a return
	/// visit.
	/// </summary>
	static Vector3[] At(GrabView v) => v._grabPoint.Select(g => g.transform.position).ToArray();

	[Fact]
	public void FlatClipStretchAndBackKeepTheHandles()
	{
		// A 100x100 square turned 20 degrees about (100,100), y from the top; quarters R G / B Y.
		float c = Mathf.Cos(0.349f), s = Mathf.Sin(0.349f);
		// The colours are laid out in the square's own axes u and v, so once the quad is flattened
		// the quarters sit upright for Quarters to check.
		var shot = Texture(200, 200, (x, y) =>
		{
			float dx = x - 99.5f, dy = 99.5f - y, u = dx * c + dy * s, v = dy * c - dx * s;
			return Mathf.Abs(u) >= 50 || Mathf.Abs(v) >= 50 ? new Color(1, 1, 1) : v < 0 ? (u < 0 ? R : G) : u < 0 ? B : Y;
		});
		var quad = new float[8];
		for (int i = 0; i < 4; i++)
		{
			// Before turning, the corners are (-50,-50), (50,-50), (50,50), (-50,50). Corner 0
			// lands at x = 100 - 50c + 50s ≈ 100 - 47.0 + 17.1 = 70.1 and y = 100 - 50s - 50c ≈
			// 35.9.
			float cx = i == 1 || i == 2 ? 50 : -50, cy = i < 2 ? -50 : 50;
			quad[2 * i] = 100 + cx * c - cy * s;
			quad[2 * i + 1] = 100 + cx * s + cy * c;
		}
		var ui = Open(shot, quad);
		Assert.True(ui._status == UIEditor.STATUS.FLAT && ui.Tutorial_Flat.gameObject.activeSelf);
		ui.OnClickNext();
		var clip = (Texture2D)ui._grabViewClip.GetComponent<RawImage>().texture;
		Assert.Equal((100, 100), (clip.width, clip.height));
		Quarters(clip);
		Assert.True(ui._status == UIEditor.STATUS.CLIP && ui.Tutorial_Clip.gameObject.activeSelf && ui.ClipGuide.activeSelf);
		ui.OnClickNext();
		Host.RunFrame();
		// The final texture is 80x80, smaller than the 100x100 clip, and the same object is handed
		// to DataManager as the temp texture.
		Assert.Equal((80, 80), (ui._texLast.width, ui._texLast.height));
		Quarters(ui._texLast);
		Assert.Same(ui._texLast, DataManager.Instance()._textureTemp);
		var flat = At(ui._grabViewFlat);
		var cut = At(ui._grabViewClip);
		// Both handle sets are stored in DataManager. The return visit below gets them back, even
		// though the quad passed then carries no corners.
		Assert.Equal(flat, DataManager.Instance().LastFlatGrabPoints);
		Assert.Equal(cut, DataManager.Instance().LastClipGrabPoints);
		Assert.Equal("STRETCH", SceneManager.GetActiveScene().name);

		// Going back from STRETCH reopens the editor at the CLIP step with the stored handles, and
		// its tutorial stays hidden on this second visit.
		SceneChanger.Instance().ChangeSceneToBack();
		Host.RunFrame();
		ui = Screens.Editor(new Vector2(200, 200), new float[8]);
		Host.RunFrame();
		Assert.Equal(UIEditor.STATUS.CLIP, ui._status);
		Assert.Equal(flat, At(ui._grabViewFlat));
		Assert.Equal(cut, At(ui._grabViewClip));
		Assert.False(ui.Tutorial_Clip.gameObject.activeSelf);
		// The first Back steps from CLIP to FLAT inside the editor; the second leaves the editor
		// for the FLAT scene.
		ui.OnClickBack();
		Assert.True(ui._status == UIEditor.STATUS.FLAT && !ui.Tutorial_Flat.gameObject.activeSelf);
		ui.OnClickBack();
		Host.Settle();
		Assert.Equal("FLAT", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TemplateButtonOutlinesTheTemplateWhereItLies()
	{
		// A dark gradient with one white 8x8 block at x 24..31, y 108..115 from the top.
		var ui = Open(Texture(160, 160, (x, y) => x >= 24 && x < 32 && y >= 44 && y < 52
			? new Color(1, 1, 1) : new Color(0, 0.01f + (x + y) / 5000f, 0)), new float[] { 0, 0, 160, 0, 160, 160, 0, 160 });
		// With the quad on the image's corners, the clip coordinates used below are those of the
		// 160x160 shot.
		ui.OnClickNext();
		var clip = (Texture2D)ui._grabViewClip.GetComponent<RawImage>().texture;
		var button = ui.ClipGuide.GetComponent<MatchTemplateButton>();
		button.matchTemplate.texture = new Texture2D(28, 28);
		// The template is the clip's 28x28 patch from x 14 and y 34 counted from the bottom, i.e.
		// rows 98 to 125 from the top. It holds the white block at x 24 to 31 and rows 108 to 115.
		button.matchTemplate.texture.SetPixels(clip.GetPixels(14, 34, 28, 28));
		// Pressing the guide button runs the match. The outline is expected at the patch's own
		// place, top left (14, 98).
		ui.ClipGuide.GetComponent<Button>().onClick.Invoke();
		var result = (Texture2D)button.resultImage.texture;
		Assert.True(button.resultImage.gameObject.activeSelf);
		Box(result, 14, 98, 28, 28);
	}

	[Fact]
	public void ImageSearchOrdersProductsByMeanColour()
	{
		// Codes are collected in arrival order, and here 100 must come before 101.
		var codes = new List<int>();
		Receiver.OnMessage = codes.Add;
		using (Server())
			foreach (var (grey, front, back) in new[] { (0.3f, 119, 120), (0.95f, 101, 102) })
			{
				codes.Clear();
				// A flat grey picture makes the mean colour the grey level itself: 0.3 expects
				// products 119 and 120 first, 0.95 expects 101 and 102.
				var ui = Open(Texture(16, 16, (x, y) => new Color(grey, grey, grey)), new float[8]);
				// The Receiver goes on the screen just opened, so each pass has one.
				ui.gameObject.AddComponent<Receiver>();
				ui.OnClickImageSearch();
				Host.Settle();
				Assert.Equal((front, back), (DataManager.Instance().ListProduct[0]._id, DataManager.Instance().ListProductBack[0]._id));
				Assert.Equal(new[] { 100, 101 }, codes);
			}
	}
}
