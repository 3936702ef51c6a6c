/*
 * Checks the catalog requests against the app server started for the test, the walk back through
 * remembered scene changes, and path trimming. Replies reach the scene as integer codes, which a
 * Receiver collects. After each request settles, the catalog lists are read back from the
 * DataManager singleton.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DataTests : TestBase
{
	[Fact]
	public void CatalogRequestsFillTheListsAndTellTheScene()
	{
		var dm = DataManager.Instance();
		var codes = new List<int>();
		// Every code the scene receives is collected here, through the Receiver object placed in
		// the scene on the next line.
		Receiver.OnMessage = codes.Add;
		new GameObject("R").AddComponent<Receiver>();
		// The server runs only inside this block; the last request below is made after it is
		// disposed.
		using (Server())
		{
			dm.RequestProductAllCategories();
			Host.Settle();
			Assert.Equal(new[] { 300 }, codes);
			Assert.Equal(new[] { 1, 2 }, dm.ListCategoryLevel.Select(c => c.id));
			// The product categories come from both levels in one list, e.g. 221 and 222 after 21.
			Assert.Equal(new[] { 11, 12, 21, 221, 222 }, dm.ListProductCategory.Select(c => c._cid));
			dm.RequestProductPictureList(12);
			// The picture index is already set when the request returns, before any frame runs.
			Assert.Equal(1, dm.ProductPictureIndex);
			Host.Settle();
			Assert.Equal(new[] { 105, 107 }, dm.ListProduct.Select(p => p._id));
			Assert.Equal(new[] { 106, 108 }, dm.ListProductBack.Select(p => p._id));
			// The URL is built from the first front product's id, 105.
			Assert.Equal(DataManager.BaseURL + "/img/105.png", dm.GetProductImageURL(0));
			codes.Clear();
			// An unknown category keeps the index at 1, empties both lists and sends codes 100 and
			// 101. Their arrival order is not fixed, hence the sort.
			dm.RequestProductPictureList(999);
			Host.Settle();
			Assert.Equal(1, dm.ProductPictureIndex);
			Assert.Empty(dm.ListProduct.Concat(dm.ListProductBack));
			Assert.Equal(new[] { 100, 101 }, codes.OrderBy(c => c));
		}
		// Server gone: the request fails and still answers with empty lists.
		codes.Clear();
		dm.RequestProductPictureList(11);
		Host.Settle();
		Assert.Empty(dm.ListProduct.Concat(dm.ListProductBack));
		Assert.Equal(new[] { 100, 101 }, codes.OrderBy(c => c));
	}

	[Fact]
	public void ScenesWalkBackThroughTheRememberedSteps()
	{
		var sc = SceneChanger.Instance();
		// FLAT and VIEWER are entered with false. The walk back later skips EDITOR, the scene that
		// the VIEWER call left.
		sc.ChangeScene(SceneChanger.SCENE.FLAT, false);
		sc.ChangeScene(SceneChanger.SCENE.CAMERA);
		sc.ChangeScene(SceneChanger.SCENE.EDITOR);
		sc.ChangeScene(SceneChanger.SCENE.VIEWER, false);
		Assert.Equal(SceneChanger.SCENE.EDITOR, sc.GetPrevScene());
		Host.RunFrame();
		Assert.Equal("VIEWER", SceneManager.GetActiveScene().name);
		foreach (var name in new[] { "CAMERA", "FLAT" })
		{
			sc.ChangeSceneToBack();
			Host.RunFrame();
			Assert.Equal(name, SceneManager.GetActiveScene().name);
		}
		// After the two back steps, the previous scene is CAMERA, the last one left.
		Assert.Equal(SceneChanger.SCENE.CAMERA, sc.GetPrevScene());
	}

	[Fact]
	public void PathIsTrimmedFromTheMarker()
	{
		// The result starts at the marker; a path without the marker comes back unchanged.
		Assert.Equal("/DPing/a/b.png", DataManager.StringTrimmerForFileAndFolder("/tmp/g/DPing/a/b.png", "/DPing"));
		Assert.Equal("/tmp/b.png", DataManager.StringTrimmerForFileAndFolder("/tmp/b.png", "/DPing"));
	}
}
