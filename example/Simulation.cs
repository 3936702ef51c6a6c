// The simulation screen with its product panel, as the scene joins them, and the example's run of it.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Fenderrio.ImageWarp;
using AppServerStub;

/// <summary>
/// Keeps references to the screen's parts so that Run can drive them and print their state.
/// </summary>
public class Simulation
{
	public SmartSimulation sim;
	internal SimulationTouchEventHandler touch;
	public ImageControler control;
	public PanelControl panel;
	public MakeTwoRawImageWarp warp;
	public MidSet midset;
	public GuideLine guide;
	public UIBodyPanel body;
	public CategoryButtonManager products, fabrics;
	public MemoMoveBehaviour memo;
	public ResizePanelController resize;

	/// <summary>
	/// A blank 1x1 sprite, used for both of the panel's on and off images.
	/// </summary>
	static Sprite Sprite()
	{
		return UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
	}

	static Button ModeButton(GameObject parent, string name)
	{
		var button = Screens.Add<Button>(parent, name);
		button.gameObject.AddComponent<Image>();
		return button;
	}

	/// <summary>
	/// A child named Text gets a Text component and any other child gets an Image. MakeButton reads
	/// the label with GetComponentInChildren&lt;Text&gt; and the click with
	/// GetComponent&lt;Button&gt;, so every category prefab needs both.
	/// </summary>
	static GameObject Prefab(string name, params string[] children)
	{
		var go = new GameObject(name);
		go.AddComponent<Button>();
		go.AddComponent<Image>();
		foreach (string child in children)
		{
			var c = Screens.Child(go, child);
			if (child == "Text") c.AddComponent<Text>();
			else c.AddComponent<Image>();
		}
		Host.MakePrefab(go);
		return go;
	}

	/// <summary>
	/// Panel is the manager's own RectTransform, which MakeCategoryButton sets to the number of
	/// roots times ButtonHeight.
	/// </summary>
	static CategoryButtonManager Categories(GameObject parent, string name, CategoryButtonManager.KindOfCategory kind)
	{
		var manager = Screens.Add<CategoryButtonManager>(parent, name);
		manager.kindOfCategory = kind;
		manager.UpperButtonPrefab = Prefab("UpperButton", "Text", "PlusMinus");
		manager.TerminalButtonPrefab = Prefab("TerminalButton", "Text");
		manager.Content = Screens.Child(manager.gameObject, "Content").transform;
		manager.Panel = manager.GetComponent<RectTransform>();
		manager.CategoryLabel = Screens.Add<Text>(manager.gameObject, "Label");
		return manager;
	}

	public static Simulation Build()
	{
		// Screens.Root returns an inactive object, so every field is set before the components
		// become active at the end.
		var s = new Simulation();
		var root = Screens.Root("Simulation");
		s.sim = root.AddComponent<SmartSimulation>();
		s.touch = root.AddComponent<SimulationTouchEventHandler>();
		s.sim.FlipButton = Screens.Child(root, "FlipButton");
		s.sim.BackgroundImage = Screens.Add<RawImage>(root, "Background");
		s.sim.BackgroundImage.rectTransform.sizeDelta = new Vector2(1080, 1440);
		var manager = Screens.Add<ScrollRect>(root, "ImageManager");
		manager.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1440);
		s.touch.ImageManager = manager.gameObject;
		// The picture's control and the cloth both sit under this content, so zooming the content
		// moves both of them.
		s.touch._imageContent = Screens.Child(manager.gameObject, "Content").GetComponent<RectTransform>();
		s.touch.zoomScaleText = Screens.Add<Text>(root, "ZoomText");
		s.touch.ImageCover = Screens.Child(root, "ImageCover");

		s.control = Screens.Add<ImageControler>(s.touch._imageContent.gameObject, "ImageControl");
		s.control.gameObject.AddComponent<Image>();
		s.control.background = s.sim.BackgroundImage;
		s.sim.imageControl = s.control;
		s.warp = Screens.Add<MakeTwoRawImageWarp>(s.touch._imageContent.gameObject, "Cloth");
		s.warp.up = Screens.Add<RawImageWarp>(s.warp.gameObject, "Up");
		s.warp.down = Screens.Add<RawImageWarp>(s.warp.gameObject, "Down");
		// There are six points in two columns at x -150 and 150 and three rows at y 200, 0 and
		// -200. For example, i 0 is at (-150, 200) and i 5 is at (150, -200).
		for (int i = 0; i < 6; i++)
		{
			s.warp.RedPoints[i] = Screens.Add<Image>(s.warp.gameObject, "Point" + i).transform;
			s.warp.RedPoints[i].localPosition = new Vector3(i % 2 == 0 ? -150 : 150, 200 - i / 2 * 200); // laid out in the scene
			s.warp.RedPoints[i].gameObject.AddComponent<PointController>();
		}
		s.control.imageUnit = s.warp;

		s.panel = Screens.Add<PanelControl>(root, "Panel");
		// The panel and the control point to each other, so a mode chosen on the panel reaches the
		// control's drags.
		s.panel.imageControler = s.control;
		s.panel.move = ModeButton(s.panel.gameObject, "Move");
		s.panel.rotate = ModeButton(s.panel.gameObject, "Rotate");
		s.panel.resize = ModeButton(s.panel.gameObject, "Resize");
		s.panel.edgeedit = ModeButton(s.panel.gameObject, "EdgeEdit");
		s.panel.on = Sprite();
		s.panel.off = Sprite();
		s.control.panelControl = s.panel;

		s.midset = Screens.Add<MidSet>(root, "MidSet");
		s.midset.clothUI = Screens.Add<RawImage>(s.midset.gameObject, "Cloth");
		s.midset.clothUI.rectTransform.sizeDelta = new Vector2(600, 800);
		s.guide = s.midset.guideLine = Screens.Add<GuideLine>(s.midset.gameObject, "Guide");
		s.guide.cloth = s.midset.clothUI.rectTransform;
		// The mid set stays hidden until GoToMidSet is called.
		s.midset.gameObject.SetActive(false);
		s.control.midset = s.midset;

		s.body = Screens.Add<UIBodyPanel>(root, "BodyPanel");
		var body = s.body.gameObject;
		s.body._prefProductButton = Prefab("ProductButton", "Image", "Loading");
		s.body._prefTagButton = Prefab("TagButton", "Text");
		s.body.LoadingPrefab = Prefab("Loading");
		s.body._parentList = Screens.Child(body, "List");
		s.body._uiSimulation = s.sim;
		s.body._cursorObj = Screens.Child(body, "Cursor");
		s.body._scrollRect = Screens.Add<ScrollRect>(body, "Scroll");
		s.body._imageMask = Screens.Add<Image>(body, "Mask");
		s.body._parentTagButton = Screens.Child(body, "Tags");
		s.body.Category = Screens.Add<UIPanelCategory>(body, "Category");
		s.body.Category.Label = Screens.Add<Text>(s.body.Category.gameObject, "Label");
		s.body.Category.ScrollView = Screens.Add<UIScrollView>(s.body.Category.gameObject, "ScrollView");
		// Products mirror onto fabrics. MakeCategoryButton on products rebuilds the fabric tree
		// too, and each product terminal button gets the fabric manager.
		s.products = s.body.categoryManager = Categories(body, "ProductCategories", CategoryButtonManager.KindOfCategory.SIMULATION);
		s.fabrics = s.products.AnotherCategoryManager = Categories(body, "FabricCategories", CategoryButtonManager.KindOfCategory.FABRIC);

		var memo = Screens.Child(root, "Memo");
		memo.AddComponent<Animator>();
		s.memo = memo.AddComponent<MemoMoveBehaviour>();
		s.resize = Screens.Add<ResizePanelController>(root, "Resize");
		s.resize.toggles = Enumerable.Range(0, 3).Select(i => Screens.Add<Toggle>(s.resize.gameObject, "Toggle" + i)).ToArray();
		root.SetActive(true);
		return s;
	}

	/// <summary>
	/// Searches inactive children as well. First throws an InvalidOperationException when nothing
	/// matches.
	/// </summary>
	public static T Find<T>(CategoryButtonManager manager, Func<T, bool> match) where T : Component
	{
		return manager.Content.GetComponentsInChildren<T>(true).First(match);
	}

	/// <summary>
	/// By default the pointer sits at x 540 and y 1400 on the 1080x1440 screen.
	/// </summary>
	public static PointerEventData Drag(float dx, float dy, float x = 540, float y = 1400)
	{
		return new PointerEventData { delta = new Vector2(dx, dy), position = new Vector2(x, y) };
	}

	/// <summary>A mouse swipe on the picture from x0 to x1.</summary>
	public void Swipe(float x0, float x1)
	{
		// Presses the mouse at the start, runs a frame, releases at the end and runs another
		// frame, all at height 900.
		Input.mousePosition = new Vector3(x0, 900);
		Input.mouseButtonDown = true;
		touch.OnPointerDown();
		Host.RunFrame();
		Input.mousePosition = new Vector3(x1, 900);
		Input.mouseButtonUp = true;
		Host.RunFrame();
		Host.Settle();
	}

	string Cloth()
	{
		var d = DataManager.Instance();
		// Prints the cloth URL and box, the texture size, and either one body or the sizes of both
		// halves.
		return "cloth " + d.SimulOnlyColthURL + " box l" + d.left + " r" + d.right + " t" + d.top + " b" + d.bottom +
			" -> " + Program.Size(warp.GetTexture2D()) + (warp.IsUniMode ? " one body" : " upper " + Program.Size(warp.up.texture) + " lower " + Program.Size(warp.down.texture));
	}

	string Categories()
	{
		// Lists every label, including hidden ones, and marks a label hidden when its button
		// object is inactive; the panel height is added at the end.
		return string.Join(", ", products.Content.GetComponentsInChildren<Text>(true).Select(t =>
			t.text + (t.transform.parent.gameObject.activeSelf ? "" : "(hidden)"))) + "; panel height " + products.Panel.sizeDelta.y;
	}

	public static void Run(string picture)
	{
		// Everything runs inside the server's lifetime, so every request gets an answer.
		using (var server = AppServer.Start())
		{
			DataManager.BaseURL = server.BaseURL;
			// The shot is stored before Build, so the screen has it when it activates.
			DataManager.Instance().SetShotTexture(Screens.Load(picture));
			var s = Build();
			// Lets the start-up requests finish, then runs one frame for the screen to use their
			// answers.
			Host.Settle();
			Host.RunFrame();
			Console.WriteLine("background " + Program.Size(s.sim.BackgroundImage.texture) + " shown at " + s.sim.BackgroundImage.rectTransform.sizeDelta);
			Console.WriteLine("categories: " + s.Categories());
			Console.WriteLine("tags: " + string.Join(", ", s.body._parentTagButton.GetComponentsInChildren<Text>().Select(t => t.text)));
			// Taps the first upper button twice: once to open it and once to close it.
			var upper = Find<UpperCategoryButton>(s.products, u => true);
			upper.GetComponent<Button>().onClick.Invoke();
			Console.WriteLine("open " + upper.CategoryInfo.categoryName + ": " + s.Categories());
			upper.GetComponent<Button>().onClick.Invoke();
			Console.WriteLine("close: " + s.Categories());

			// Finds the first terminal in tree order, then taps the fabric button that has the
			// same name.
			var leaf = Find<TerminalCategoryButton>(s.products, t => true);
			Console.WriteLine("tap fabric leaf " + leaf.Name);
			s.fabrics.FindTerminalCategoryButtonByNameOrNull(leaf.Name).GetComponent<Button>().onClick.Invoke();
			Host.Settle();
			Console.WriteLine("tap product leaf " + leaf.Name);
			leaf.GetComponent<Button>().onClick.Invoke();
			Host.Settle();
			Console.WriteLine("labels " + s.products.CategoryLabel.text + " / " + s.fabrics.CategoryLabel.text + ", fabrics " +
				string.Join(", ", DataManager.Instance().ListFabric.Select(f => f._id + " " + f._name)));
			Console.WriteLine("grid: " + s.body._parentList.transform.childCount + " children, height " + s.body._parentList.GetComponent<RectTransform>().sizeDelta.y +
				", thumbnails " + s.body._parentList.GetComponentsInChildren<Image>().Count(i => i.sprite != null) +
				", products " + string.Join(", ", DataManager.Instance().ListProduct.Select(p => p._id + " " + p._name)));
			Console.WriteLine("first product simulated: " + s.Cloth());
			Screens.Save(s.sim.BackgroundImage.texture, "simulation-background");
			Screens.Save(s.warp.up.texture, "simulation-cloth");

			// Child 1 is the second product button in the grid.
			s.body._parentList.transform.GetChild(1).GetComponent<Button>().onClick.Invoke();
			Host.Settle();
			Console.WriteLine("second product clicked: " + s.Cloth());
			// Swipes from 800 to 300 to the left, then back to the right.
			s.Swipe(800, 300);
			Console.WriteLine("swipe left: " + s.Cloth());
			Screens.Save(s.warp.up.texture, "simulation-cloth-swiped");
			s.Swipe(300, 800);
			Console.WriteLine("swipe right: " + s.Cloth());

			// The drag moves the cloth in the default mode, and each panel button below changes
			// what the next drag does.
			s.control.OnDrag(Drag(40, 20));
			Console.WriteLine("move: cloth at " + s.warp.transform.localPosition);
			s.panel.OnClickRotate();
			s.control.OnDrag(Drag(20, 0));
			Console.WriteLine("rotate: " + s.warp.transform.localEulerAngles.z);
			s.panel.OnClickResize();
			s.control.OnDrag(Drag(30, 30));
			Console.WriteLine("resize: " + s.warp.transform.localScale);
			s.panel.OnClickEdgeEdit();
			Host.RunFrame();
			s.warp.RedPoints[0].GetComponent<PointController>().OnDrag(Drag(-10, 15));
			Host.RunFrame();
			Console.WriteLine("edge edit: handles " + s.warp.RedPoints[0].gameObject.activeSelf + ", corner TL offset " + s.warp.up.cornerOffsetTL);
			s.panel.OnClickResetMask();
			Host.RunFrame();
			Console.WriteLine("reset mask: corner TL offset " + s.warp.up.cornerOffsetTL);

			s.control.GoToMidSet();
			// Drags the guide 80 down and then 1000 down, and prints the split each time.
			s.guide.OnDrag(Drag(0, 80));
			Console.WriteLine("mid set guide at " + s.guide.AspectPosition());
			s.midset.ConformClothMid();
			Host.RunFrame();
			Console.WriteLine("two bodies: " + s.Cloth());
			Screens.Save(s.warp.up.texture, "simulation-upper");
			Screens.Save(s.warp.down.texture, "simulation-lower");
			s.control.GoToMidSet();
			s.guide.OnDrag(Drag(0, 1000));
			s.midset.ConformClothMid();
			Host.RunFrame();
			Console.WriteLine("guide at the top: " + s.Cloth());
			s.control.GoToMidSet();
			s.midset.Cancel();
			Console.WriteLine("cancel: mid set shown " + s.midset.gameObject.activeSelf);

			// The two touches move apart by 50 each, which makes a pinch. They are cleared after
			// one frame so they are not used again.
			Input.touches = new[] { new Touch { position = new Vector2(400, 900), deltaPosition = new Vector2(-50, 0) },
				new Touch { position = new Vector2(700, 900), deltaPosition = new Vector2(50, 0) } };
			Host.RunFrame();
			Input.touches = new Touch[0];
			Console.WriteLine("pinch: zoom " + s.touch.zoomScaleText.text + ", content scale " + s.touch._imageContent.localScale);

			s.body.OnClickTag(1);
			Host.Settle();
			Console.WriteLine("tag 1: label " + s.body.Category.Label.text + ", products " + string.Join(", ", DataManager.Instance().ListProduct.Select(p => p._name)));

			// Turning the memo off and on again shows which Animator state and time survive being
			// re-enabled.
			s.memo.setOpen(true);
			s.memo.gameObject.SetActive(false);
			s.memo.gameObject.SetActive(true);
			var anim = s.memo.GetComponent<Animator>();
			Console.WriteLine("memo: isOpen " + anim.GetBool("isOpen") + ", " + anim.currentState + " at " + anim.currentNormalizedTime);
			s.resize.SetResizeButtonToDefault();
			s.resize.FocusResizeButtonOn(ResizeRate.LARGE);
			Console.WriteLine("resize toggles " + string.Join(" ", s.resize.toggles.Select(t => t.isOn)));

			// Reloads in layer-matching mode, then takes a terminal button that sits under an
			// upper category.
			s.body.Initialize(true);
			Host.Settle();
			Host.RunFrame();
			Console.WriteLine("layer matching categories: " + s.Categories());
			var layer = Find<TerminalCategoryButton>(s.products, t => t.UpperCategory != null);
			// Calls OnClick directly instead of through the Button that the manager wired to
			// OnClick(true).
			layer.OnClick();
			Host.Settle();
			Console.WriteLine("layer " + s.products.CurrentLayer.categoryName + " under " + s.products.RecentUpperCategory.CategoryInfo.categoryName + ": " + s.Categories());
		}
	}
}
