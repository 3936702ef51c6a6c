// The host's part: builds each job's screen as its scene would (objects, public fields, prefabs).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using NatCamU.Core.UI;

public static class Screens
{
	public static string OutDir = "out";

	public static GameObject Root(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	public static Texture2D Load(string path)
	{
		var tex = new Texture2D(2, 2);
		tex.LoadImage(File.ReadAllBytes(path));
		return tex;
	}

	public static string Save(Texture tex, string name)
	{
		Directory.CreateDirectory(OutDir);
		string path = Path.Combine(OutDir, name + ".png");
		File.WriteAllBytes(path, ((Texture2D)tex).EncodeToPNG());
		Console.WriteLine("wrote " + path + " (" + tex.width + "x" + tex.height + ")");
		return path;
	}

	public static UICamera Camera()
	{
		var root = Root("UICamera");
		var ui = root.AddComponent<UICamera>();
		ui.camImage = Add<RawImage>(root, "CamImage");
		ui.iosCamera = Add<RawImage>(root, "IosCamera");
		ui.iosResult = Add<RawImage>(root, "IosResult");
		root.SetActive(true);
		return ui;
	}

	public static MessageBox MessageBox(GameObject root)
	{
		var box = Add<MessageBox>(root, "MessageBox");
		box.Panel = Child(box.gameObject, "Panel");
		box.Message = Add<Text>(box.Panel, "Message");
		box.Title = Add<Text>(box.Panel, "Title");
		box.Panel.SetActive(false);
		return box;
	}

	public static UICameraNat NatCamera()
	{
		var root = Root("UICameraNat");
		var ui = root.AddComponent<UICameraNat>();
		ui.preview = Add<RawImage>(root, "Preview");
		ui.cameraPreview = Add<NatCamPreview>(root, "CameraPreview");
		ui.shotCover = Add<RawImage>(root, "ShotCover");
		ui.shotCover.gameObject.SetActive(false);
		MessageBox(root);
		root.SetActive(true);
		return ui;
	}

	public static UIGallery Gallery()
	{
		var root = Root("UIGallery");
		var ui = root.AddComponent<UIGallery>();
		root.SetActive(true);
		return ui;
	}

	/// <summary>A grab view showing tex on a view of the given size, its handles (TL, TR, BR, BL) at the quad
	/// given in the picture's pixels, y from the top.</summary>
	static GrabView Grab(GameObject parent, string name, Texture2D tex, Texture2D result, bool isClip, Vector2 size, float[] quad)
	{
		var view = Add<GrabView>(parent, name);
		view.gameObject.AddComponent<RawImage>().texture = tex;
		view.GetComponent<RectTransform>().sizeDelta = size;
		view._texResult = result;
		view._isClipView = isClip;
		for (int i = 0; i < 4; i++)
		{
			view._grabPoint[i] = Child(view.gameObject, "Grab" + i);
			view._grabPoint[i].transform.localPosition = new Vector3(quad[2 * i] - size.x / 2, size.y / 2 - quad[2 * i + 1]);
		}
		return view;
	}

	/// <summary>The editor: flat view on the shot (its size given), clip view of 512x512 whose handles mark its
	/// middle 80%, the template button on the clip guide, tutorials, mode text and image search.</summary>
	public static UIEditor Editor(Vector2 shotSize, float[] quad)
	{
		var root = Root("UIEditor");
		var ui = root.AddComponent<UIEditor>();
		ui._texOrig = new Texture2D(2, 2);
		ui._texLast = new Texture2D(2, 2);
		var clipTex = new Texture2D(2, 2);
		ui._objFlatPattern = Child(root, "FlatPattern");
		ui._objClipPattern = Child(root, "ClipPattern");
		ui._grabViewFlat = Grab(ui._objFlatPattern, "GrabFlat", ui._texOrig, clipTex, false, shotSize, quad);
		ui._grabViewClip = Grab(ui._objClipPattern, "GrabClip", clipTex, ui._texLast, true, new Vector2(512, 512),
			new float[] { 51, 51, 461, 51, 461, 461, 51, 461 });
		ui.ClipGuide = Child(root, "ClipGuide");
		var button = ui.ClipGuide.AddComponent<MatchTemplateButton>();
		ui.ClipGuide.AddComponent<Button>().onClick.AddListener(button.OnClick);
		button.matchTemplate = ui.ClipGuide.AddComponent<MatchTemplate>();
		button.grabView = ui._grabViewClip;
		button.resultImage = Add<RawImage>(ui.ClipGuide, "MatchResult");
		ui.Tutorial_Flat = Add<UITutorial>(root, "TutorialFlat");
		ui.Tutorial_Clip = Add<UITutorial>(root, "TutorialClip");
		ui.ModeText = Add<Text>(root, "ModeText");
		ui.imageSearchModule = Add<ImageSearchModule>(root, "ImageSearch");
		root.SetActive(true);
		return ui;
	}
}

/// <summary>Prints what DataManager's answers bring to the scene.</summary>
public class Receiver : MonoBehaviour
{
	public static Action<int> OnMessage;

	void MessageReceiver(int code)
	{
		if (OnMessage != null) OnMessage(code);
	}
}
