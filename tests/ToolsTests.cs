/*
 * Checks a texture rotation, a texture shrink and its image bytes, a template search that marks
 * its match in a result texture, and a JSON write/read round trip. Texture builds each test
 * picture from a per-pixel colour function.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ToolsTests : TestBase
{
	static readonly Color Red = new Color(1, 0, 0), Blue = new Color(0, 0, 1);

	[Fact]
	public void RotateBy90TurnsTheMarkAQuarterAndKeepsTheSize()
	{
		// A 3x3 mark around (14,8) in a 30x20 picture.
		var tex = Texture(30, 20, (x, y) => x >= 13 && x <= 15 && y >= 7 && y <= 9 ? Red : Blue);
		var rot = TextureRotate.RotateTexture(tex, 90, FilterMode.Point);
		// The turned picture keeps its 30x20 frame rather than growing to fit.
		Assert.Equal((30, 20), (rot.width, rot.height));
		Assert.Equal(Red, rot.GetPixel(14, 10));
		Assert.Equal(Blue, rot.GetPixel(14, 14));
	}

	[Fact]
	public void ResizeHalvesToAtMost1024AndKeepsTheColours()
	{
		var tex = Texture(3000, 2000, (x, y) => x < 1500 ? Red : Blue);
		var small = TextureAndMatUtil.ResizeTexture(tex);
		// 3000x2000 halves to 1500x1000, still over 1024 wide, then to 750x500.
		Assert.Equal((750, 500), (small.width, small.height));
		EditorTests.Near(Red, small.GetPixel(100, 250));
		EditorTests.Near(Blue, small.GetPixel(650, 250));
		var png = new Texture2D(2, 2);
		png.LoadImage(TextureAndMatUtil.TempImageToBytesArray(tex));
		// The bytes hold the shrunk picture, not the 3000x2000 source.
		Assert.Equal((750, 500), (png.width, png.height));
		EditorTests.Near(Blue, png.GetPixel(700, 10));
	}

	[Fact]
	public void FindOutlinesTheTemplateWhereItWasCut()
	{
		var src = Texture(120, 80, (x, y) => new Color(x / 120f, y / 80f, (x * y % 97) / 97f));
		var tpl = new Texture2D(20, 16);
		tpl.SetPixels(src.GetPixels(70, 10, 20, 16));
		var mt = new GameObject("M").AddComponent<MatchTemplate>();
		mt.StartCoroutine(mt.Find(src, tpl));
		Assert.Equal((120, 80), (mt.resultTexture.width, mt.resultTexture.height));
		// The cut began at row 10 with height 16, and 80-10-16 gives 54, so the box rows count
		// from the top.
		EditorTests.Box(mt.resultTexture, 70, 54, 20, 16);
	}

	[Fact]
	public void JsonRoundTripKeepsNestedLists()
	{
		string json = MyJson.Write(new Dictionary<string, object> { { "n", 3 }, { "a", new List<object> { "셔츠", new List<int> { 1, 2 } } } });
		Assert.Equal("{\"n\":3,\"a\":[\"셔츠\",[1,2]]}", json);
		Assert.Equal(json, MyJson.Write(MyJson.Read(json)));
		// Read returns numbers as long, so 3L matches where an int 3 would not.
		Assert.Equal(3L, MyJson.Read(json)["n"]);
	}
}
