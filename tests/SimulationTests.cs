/*
 * Drives the simulation screen, built over a gradient shot, against the app server. It covers the
 * category trees in the product and fabric panels, the tag row and product grid, cloth cut from
 * the server's picture, swipes and pinches, the fitting tools, the mid split of the cloth, and the
 * memo and resize controls. Helpers find buttons by their first Text, press them through their
 * Button's onClick and settle the frame loop after each press. Panel heights and visible labels
 * show which categories are open.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SimulationTests : TestBase
{
	/// <summary>
	/// Red follows x and green follows y, so no two corners match. The size decides the fitted
	/// background: 400x200 gives 1080x540, and 200x400 gives 720x1440.
	/// </summary>
	static Simulation Open(int w = 200, int h = 400)
	{
		DataManager.Instance().SetShotTexture(Texture(w, h, (x, y) => new Color(x / (float)w, y / (float)h, .5f)));
		var s = Simulation.Build();
		Host.Settle();
		Host.RunFrame();
		return s;
	}

	// 셔츠 tapped on the fabric side first, so that its first product (101) is simulated in fabric 1.
	static Simulation Shirt()
	{
		var s = Open();
		Click(Named<TerminalCategoryButton>(s.fabrics, "셔츠"));
		Click(Named<TerminalCategoryButton>(s.products, "셔츠"));
		return s;
	}

	static T Named<T>(CategoryButtonManager m, string name) where T : Component
	{
		// Inactive children are searched too, so buttons under closed categories are found; only
		// the first Text of each button is compared.
		return Simulation.Find<T>(m, b => b.GetComponentsInChildren<Text>(true)[0].text == name);
	}

	static void Click(Component c)
	{
		// This goes through the Button's onClick, not the component's own OnClick, and the last
		// test shows the two differ for layers.
		c.GetComponent<Button>().onClick.Invoke();
		Host.Settle();
	}

	static string Texts(Component c)
	{
		// A label is kept only when its parent object is itself active (activeSelf, not the whole
		// chain), so labels of hidden buttons drop out.
		return string.Join(",", c.GetComponentsInChildren<Text>(true).Where(t => t.transform.parent.gameObject.activeSelf).Select(t => t.text));
	}

	static void Pinch(float a, float b, float d)
	{
		// Positions are the current ones, and position minus deltaPosition gives the previous
		// frame's. So d > 0 spreads the fingers and d < 0 closes them. For example, Pinch(400,
		// 700, 50) moves them from 450 and 650, 200 apart, to 300 apart.
		Input.touches = new[] { new Touch { position = new Vector2(a, 900), deltaPosition = new Vector2(-d, 0) },
			new Touch { position = new Vector2(b, 900), deltaPosition = new Vector2(d, 0) } };
		Host.RunFrame();
		// Cleared after the single frame so later frames see no fingers.
		Input.touches = new Touch[0];
	}

	[Fact]
	public void CategoriesMakeButtonsAndTagsAndOpeningChangesThePanelHeight()
	{
		using (Server())
		{
			var s = Open(400, 200);
			Assert.Equal(new Vector2(1080, 540), s.sim.BackgroundImage.rectTransform.sizeDelta);
			var m = s.products;
			Assert.Equal("상의,하의,스커트", string.Join(",", m.Content.GetComponentsInChildren<UpperCategoryButton>(true).Select(u => u.CategoryInfo.categoryName)));
			string leaves = string.Join(",", m.Content.GetComponentsInChildren<TerminalCategoryButton>(true).Select(t => t.Name));
			Assert.Equal("셔츠,티셔츠,바지,미니스커트,롱스커트", leaves);
			// The tag row lists the same leaves, in the same order as the product tree.
			Assert.Equal(leaves, Texts(s.body._parentTagButton.transform));
			Assert.Equal("상의,하의", Texts(m.Content));
			// The height is 100 per visible button: two give 200, four 400, six 600.
			Assert.Equal(200, m.Panel.sizeDelta.y);
			Assert.Equal(200, s.fabrics.Panel.sizeDelta.y);
			var lower = Named<UpperCategoryButton>(m, "하의");
			Click(lower);
			// Opening 하의 shows its leaf 바지 and the nested upper 스커트, whose own leaves stay hidden
			// until it is opened.
			Assert.Equal("상의,하의,바지,스커트", Texts(m.Content));
			Assert.Equal(400, m.Panel.sizeDelta.y);
			Click(Named<UpperCategoryButton>(m, "스커트"));
			Assert.Equal("상의,하의,바지,스커트,미니스커트,롱스커트", Texts(m.Content));
			Assert.Equal(600, m.Panel.sizeDelta.y);
			// Closing 하의 hides everything under it; opening it again shows 스커트 closed, as the next
			// two checks expect.
			Click(lower);
			Assert.Equal("상의,하의", Texts(m.Content));
			Assert.Equal(200, m.Panel.sizeDelta.y);
			Click(lower);
			Assert.Equal("상의,하의,바지,스커트", Texts(m.Content));
			Assert.Equal(400, m.Panel.sizeDelta.y);
		}
	}

	[Fact]
	public void LeafTapLoadsFabricsAndTheProductGridAndSimulatesTheFirstProduct()
	{
		using (Server())
		{
			var s = Open();
			var d = DataManager.Instance();
			d.ListFabric.Clear(); // the singleton keeps the last test's fabrics
			Click(Named<TerminalCategoryButton>(s.products, "바지"));
			// The 바지 tap loads fabrics 1, 5 and 6 and puts the leaf name on both panels.
			Assert.Equal(new[] { 1, 5, 6 }, d.ListFabric.Select(f => f._id));
			Assert.Equal("바지/바지", s.products.CategoryLabel.text + "/" + s.fabrics.CategoryLabel.text);
			Assert.Equal(new[] { 109, 111 }, d.ListProduct.Select(p => p._id));
			var list = s.body._parentList.transform;
			Assert.Equal(3, list.childCount); // two products and the cursor
			Assert.Equal(620, list.GetComponent<RectTransform>().sizeDelta.y);
			Assert.Equal(2, list.GetComponentsInChildren<Image>().Count(i => i.sprite != null));
			Assert.True(s.body._cursorObj.activeSelf);
			// The grid opens with its first product, 109, already simulated.
			Assert.NotNull(s.warp.GetTexture2D());
			Assert.Contains("109", d.SimulOnlyColthURL);
			// Child 1 is the second product, 111, shown in fabric 1.
			Click(list.GetChild(1));
			Assert.EndsWith("_111_f1.png", d.SimulOnlyColthURL);
			// Tag children follow the leaf order 셔츠, 티셔츠, 바지, 미니스커트, 롱스커트, so index 3 is 미니스커트 and
			// index 2 below is 바지.
			var tag = s.body._parentTagButton.transform.GetChild(3);
			Click(tag);
			Assert.Equal("미니스커트", s.body.Category.Label.text);
			Assert.Equal(new[] { 113, 115 }, d.ListProduct.Select(p => p._id));
			var products = d.ListProduct;
			Click(tag); // the current tag again: ignored
			// The list is the same object, so the repeated tap loaded nothing.
			Assert.Same(products, d.ListProduct);
			// 롱스커트 tapped in the frame that makes 바지's grid, while its thumbnails load
			var old = list.GetChild(0);
			// On each code received, this taps tag 4, 롱스커트. It acts only once the old grid item is
			// gone, the new grid has children and the picture index reads 2.
			Receiver.OnMessage = code => { if (!old && list.childCount > 0 && d.ProductPictureIndex == 2) s.body.OnClickTag(4); };
			new GameObject("Receiver").AddComponent<Receiver>();
			Click(s.body._parentTagButton.transform.GetChild(2));
			// Cleared so the handler cannot tap again in later frames or tests.
			Receiver.OnMessage = null;
			Assert.Equal("롱스커트", s.body.Category.Label.text);
			// Two sprites in the end means the 바지 thumbnails still loading did not land in the
			// 롱스커트 grid.
			Assert.Equal(2, list.GetComponentsInChildren<Image>().Count(i => i.sprite != null));
		}
	}

	[Fact]
	public void ClothIsCutAtTheBoxAndSwipesAndPinchesWork()
	{
		using (Server())
		{
			var s = Shirt();
			var d = DataManager.Instance();
			Assert.Same(d._textureShot, s.sim.BackgroundImage.texture);
			Assert.Equal(new Vector2(720, 1440), s.sim.BackgroundImage.rectTransform.sizeDelta);
			// The box spans 117 - 4 = 113 columns and 150 - 18 = 132 rows, the cloth size checked
			// next.
			Assert.Equal(new[] { 4, 117, 18, 150 }, new[] { d.left, d.right, d.top, d.bottom });
			var c = s.warp.GetTexture2D();
			Assert.Equal((113, 132), (c.width, c.height));
			var www = new WWW(DataManager.BaseURL + d.SimulOnlyColthURL);
			// Fetches the cloth picture from the same URL, running frames until the download is
			// done.
			Host.RunUntil(() => www.isDone);
			var png = www.texture;
			// Cloth row y from the top is the picture's row top + y.
			for (int y = 0; y < c.height; y++)
				for (int x = 0; x < c.width; x++)
					Assert.Equal(png.GetPixel(x + 4, png.height - 19 - y), c.GetPixel(x, c.height - 1 - y));
			// A leftward swipe, x falling from 800 to 300, moves product 101 to fabric f3 and
			// changes the cloth pixels; the swipe back returns to f1.
			s.Swipe(800, 300);
			Assert.EndsWith("_101_f3.png", d.SimulOnlyColthURL);
			Assert.NotEqual(c.GetPixels(), s.warp.GetTexture2D().GetPixels());
			s.Swipe(300, 800);
			Assert.EndsWith("_101_f1.png", d.SimulOnlyColthURL);
			string url = d.SimulOnlyColthURL;
			// A press that turns into a pinch: down at 800 with OnPointerDown, a pinch in between,
			// release at 300.
			Input.mousePosition = new Vector3(800, 900);
			Input.mouseButtonDown = true;
			s.touch.OnPointerDown();
			Host.RunFrame();
			Pinch(500, 600, -30);
			Input.mousePosition = new Vector3(300, 900);
			Input.mouseButtonUp = true;
			Host.Settle();
			Assert.Equal(url, d.SimulOnlyColthURL); // the release of a pinch: no swipe
			// The same 500-unit swipe, this time without OnPointerDown.
			Input.mousePosition = new Vector3(800, 900);
			Input.mouseButtonDown = true;
			Host.RunFrame();
			Input.mousePosition = new Vector3(300, 900);
			Input.mouseButtonUp = true;
			Host.Settle();
			Assert.Equal(url, d.SimulOnlyColthURL); // no OnPointerDown: no swipe
			// A plain swipe still works after the two refused ones.
			s.Swipe(800, 300);
			Assert.EndsWith("_101_f3.png", d.SimulOnlyColthURL);
			var t = s.touch;
			// The fingers go from 200 to 300 apart. The scale becomes 1.926, shown rounded as
			// 1.93x, and the cover hides once the view is zoomed.
			Pinch(400, 700, 50);
			Assert.Equal("1.93x", t.zoomScaleText.text);
			Assert.Equal(1.926, t._imageContent.localScale.x, 3);
			Assert.False(t.ImageCover.activeSelf);
			// From 300 to 900 apart, the scale stops at 4.00x.
			Pinch(100, 1000, 300);
			Assert.Equal("4.00x", t.zoomScaleText.text);
			Assert.Equal(4, t._imageContent.localScale.y);
			// From 700 to 100 apart, the scale drops to 1, the zoom text is cleared and the cover
			// shows again.
			Pinch(500, 600, -300);
			Assert.Null(t.zoomScaleText.text);
			Assert.Equal(1, t._imageContent.localScale.x);
			Assert.True(t.ImageCover.activeSelf);
		}
	}

	[Fact]
	public void FittingMovesWarpsResetsRotatesAndResizesTheCloth()
	{
		using (Server())
		{
			var s = Shirt();
			// A fresh cloth has no corner offsets.
			Assert.Equal(new Vector3[4], new[] { s.warp.up.cornerOffsetTL, s.warp.up.cornerOffsetTR, s.warp.up.cornerOffsetBL, s.warp.up.cornerOffsetBR });
			var t = s.warp.transform;
			var p = t.localPosition + new Vector3(20, 10);
			s.control.OnDrag(Simulation.Drag(40, 20)); // move is on from the start: half speed
			Assert.Equal(p, t.localPosition);
			s.panel.OnClickEdgeEdit();
			Host.RunFrame();
			var h = s.warp.RedPoints[0].gameObject;
			Assert.True(h.activeSelf);
			// Handle drags are taken at full size, so (-10, 15) becomes the top-left offset.
			h.GetComponent<PointController>().OnDrag(Simulation.Drag(-10, 15));
			Host.RunFrame();
			Assert.Equal("(-10.0, 15.0, 0.0)", s.warp.up.cornerOffsetTL.ToString());
			s.panel.OnClickResetMask();
			Host.RunFrame();
			Assert.Equal(Vector3.zero, s.warp.up.cornerOffsetTL);
			s.panel.OnClickEdgeEdit(); // the active mode again: all off
			Host.RunFrame();
			Assert.False(h.activeSelf);
			// With no mode active, every tool button shows the on sprite, while a selected tool
			// shows off, as resize does below.
			Assert.All(new[] { s.panel.move, s.panel.rotate, s.panel.resize, s.panel.edgeedit }, b => Assert.Same(s.panel.on, b.image.sprite));
			s.control.OnDrag(Simulation.Drag(40, 20));
			// With no mode active, the drag leaves the position where it was.
			Assert.Equal(p, t.localPosition);
			s.panel.OnClickRotate();
			s.control.OnDrag(Simulation.Drag(20, 0));
			// A 20-unit drag to the right turns the cloth to 358 degrees, 2 below zero.
			Assert.Equal(358, t.localEulerAngles.z, 3);
			s.control.OnDrag(Simulation.Drag(30, 0, 540, 400));
			// With the extra arguments 540 and 400, a 30-unit drag turns it the other way by 3
			// degrees, from 358 round to 1.
			Assert.Equal(1, t.localEulerAngles.z, 3);
			s.panel.OnClickResize();
			Assert.Same(s.panel.off, s.panel.resize.image.sprite);
			s.control.OnDrag(Simulation.Drag(30, 30));
			// A (30, 30) drag grows the scale from 1 to 1.1.
			Assert.Equal(1.1, t.localScale.x, 3);
			s.control.OnDrag(Simulation.Drag(-270, 30)); // x would go to 0.2: the step is refused
			Assert.Equal(1.1, t.localScale.y, 3);
		}
	}

	[Fact]
	public void MidSetSplitsTheClothAtTheGuideMergesItAtTheTopAndCancels()
	{
		using (Server())
		{
			var s = Shirt();
			var w = s.warp;
			var c = w.GetTexture2D();
			s.control.GoToMidSet();
			Assert.Same(c, s.midset.clothUI.texture);
			s.guide.OnDrag(Simulation.Drag(0, 80)); // 0.4 from the top: mid (int)(0.4 * 132)
			s.midset.ConformClothMid();
			Host.RunFrame();
			Texture2D up = (Texture2D)w.up.texture, down = (Texture2D)w.down.texture;
			// Up takes the 52 rows above the split. Down is 81 rows high, so the two heights add
			// up to 133, one more than the cloth's 132.
			Assert.Equal((113, 52, 81), (up.width, up.height, down.height));
			// GetPixels counts from the bottom, so rows 80 to 131 are the top 52 rows of the
			// cloth.
			Assert.Equal(c.GetPixels(0, 80, 113, 52), up.GetPixels());
			Assert.True(w.down.gameObject.activeSelf);
			Assert.False(s.midset.gameObject.activeSelf);
			s.control.GoToMidSet();
			// A guide drag of 1000 undoes the split: the cloth is one piece again, up shows the
			// whole cloth and down is hidden.
			s.guide.OnDrag(Simulation.Drag(0, 1000));
			s.midset.ConformClothMid();
			Host.RunFrame();
			Assert.True(w.IsUniMode);
			Assert.Same(c, w.up.texture);
			Assert.False(w.down.gameObject.activeSelf);
			s.control.GoToMidSet();
			s.guide.OnDrag(Simulation.Drag(0, -400));
			// Cancel after a guide drag changes nothing: the cloth stays in one piece and the
			// mid-set view closes.
			s.midset.Cancel();
			Host.RunFrame();
			Assert.False(s.midset.gameObject.activeSelf);
			Assert.True(w.IsUniMode);
		}
	}

	[Fact]
	public void MemoKeepsItsStateWhenEnabledAndResizeTogglesFollowTheRate()
	{
		using (Server())
		{
			var s = Open();
			var a = s.memo.GetComponent<Animator>();
			foreach (bool open in new[] { true, false })
			{
				// Each state survives a disable and enable, with the animator put at the end of
				// the matching state, normalized time 1.
				s.memo.setOpen(open);
				s.memo.gameObject.SetActive(false);
				s.memo.gameObject.SetActive(true);
				Assert.Equal((open, open ? "MemoOpen" : "MemoClose", 1f), (a.GetBool("isOpen"), a.currentState, a.currentNormalizedTime));
			}
			s.resize.SetResizeButtonToDefault();
			// The default selects the middle of the three toggles; LARGE selects the third.
			Assert.Equal(new[] { false, true, false }, s.resize.toggles.Select(t => t.isOn));
			s.resize.FocusResizeButtonOn(ResizeRate.LARGE);
			Assert.True(s.resize.toggles[2].isOn);
		}
	}

	[Fact]
	public void LayerMatchingLeafOpensItsUpperCategoryAndSetsTheLayer()
	{
		using (Server())
		{
			var s = Open();
			var m = s.products;
			// Initializing with true leaves only 셔츠, 미니스커트 and 롱스커트 in the tag row.
			s.body.Initialize(true);
			Host.Settle();
			Host.RunFrame();
			Assert.Equal("상의,하의", Texts(m.Content));
			Assert.Equal("셔츠,미니스커트,롱스커트", Texts(s.body._parentTagButton.transform));
			// opened by hand first: the relayed tap keeps 상의 open, and shows 스커트 so that its Start runs
			Click(Named<UpperCategoryButton>(m, "상의"));
			Click(Named<UpperCategoryButton>(m, "하의"));
			var shirt = Named<TerminalCategoryButton>(m, "셔츠");
			// Called directly rather than through the Button. This path opens 셔츠's upper category
			// and sets the layer.
			shirt.OnClick();
			Host.Settle();
			// 바지 is not listed although 하의 is open, and 스커트 shows closed; four rows give 400.
			Assert.Equal("상의,셔츠,하의,스커트", Texts(m.Content));
			Assert.Equal(400, m.Panel.sizeDelta.y);
			Assert.Same(shirt.CategoryInfo, m.CurrentLayer);
			Assert.Equal("상의", m.RecentUpperCategory.CategoryInfo.categoryName);
			var mini = Named<TerminalCategoryButton>(m, "미니스커트");
			// A leaf two levels down opens 스커트, makes it the recent upper category and closes 상의,
			// so 셔츠 drops out; five rows give 500.
			mini.OnClick();
			Host.Settle();
			Assert.True(mini.UpperCategory.IsOpen);
			Assert.Same(mini.UpperCategory, m.RecentUpperCategory);
			Assert.Same(mini.CategoryInfo, m.CurrentLayer);
			Assert.Equal("상의,하의,스커트,미니스커트,롱스커트", Texts(m.Content));
			Assert.Equal(500, m.Panel.sizeDelta.y);
			Click(Named<TerminalCategoryButton>(m, "셔츠")); // a direct tap keeps the layer
			Assert.Same(mini.CategoryInfo, m.CurrentLayer);
		}
	}
}
