// The example host: builds a job's screen, feeds it the user's input and prints what happened.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using AppServerStub;
using NatCamU.Core;

public static class Program
{
	/// <summary>
	/// Returns 2 for a missing argument or an unknown job, and 0 once a job has finished.
	/// </summary>
	public static int Main(string[] args)
	{
		// Stops before any hooks are registered or any global state is changed.
		if (args.Length == 0)
		{
			Console.WriteLine("usage: example camera [picture] [iphone] | natcam <picture> yes|no | gallery [picture]\n" +
				"       | editor <picture> [x0,y0,x1,y1,x2,y2,x3,y3] [template] | simulation <picture> | tools <picture>");
			return 2;
		}
		// The hooks are added before the job starts, so scene changes and saves made during the
		// job are printed as they happen.
		Host.SceneLoaded += name => Console.WriteLine("scene -> " + name);
		// Saved images go under OutDir as an absolute path, for example the working directory
		// followed by out/gallery.
		NativeToolkit.GalleryFolder = Path.GetFullPath(Path.Combine(Screens.OutDir, "gallery"));
		// Each saved file is loaded again only so that its size can be printed.
		NativeToolkit.OnImageSaved += path => Console.WriteLine("saved " + path + " (" + Size(Screens.Load(path)) + ")");
		// The picture is the second argument, or null if there is none.
		string picture = args.Length > 1 ? args[1] : null;
		switch (args[0])
		{
			case "camera": Camera(picture, args.Contains("iphone")); break;
			// Only the exact word yes in third place answers yes; any other word, or no word,
			// answers no.
			case "natcam": NatCamera(picture, args.Length > 2 && args[2] == "yes"); break;
			case "gallery": Gallery(picture); break;
			// The quad and the template file are optional and are matched by position, third and
			// fourth.
			case "editor": Editor(picture, args.Length > 2 ? args[2] : null, args.Length > 3 ? args[3] : null); break;
			case "simulation": Simulation.Run(picture); break;
			case "tools": Tools(picture); break;
			default: Console.WriteLine("unknown job " + args[0]); return 2;
		}
		return 0;
	}

	/// <summary>
	/// Formats width by height, for example 640x480.
	/// </summary>
	public static string Size(Texture tex)
	{
		return tex.width + "x" + tex.height;
	}

	static void Camera(string picture, bool iphone)
	{
		// The picture and the platform are set before Screens.Camera builds and activates the
		// screen.
		WebCamTexture.PictureFile = picture;
		if (iphone) Application.platform = RuntimePlatform.IPhonePlayer;
		var ui = Screens.Camera();
		Host.RunFrame();
		Console.WriteLine("next");
		ui.OnClickNext();
		// Lets pending work finish before the shot is read.
		Host.Settle();
		// When no shot was taken, nothing is saved.
		if (DataManager.Instance()._textureShot != null)
			Screens.Save(DataManager.Instance()._textureShot, "camera-shot");
	}

	static void NatCamera(string picture, bool yes)
	{
		NatCam.PictureFile = picture;
		var ui = Screens.NatCamera();
		// Two frames run before the preview's size is printed.
		Host.RunFrames(2);
		Console.WriteLine("preview " + Size(ui.preview.texture));
		ui.OnClickNext();
		Console.WriteLine("photo shown " + Size(ui.preview.texture) + ", box: " + MessageBox.Instance.Message.text);
		// Answers the box that Screens.NatCamera placed under the screen.
		if (yes) MessageBox.Instance.OnClickYes();
		else MessageBox.Instance.OnClickNo();
		Host.Settle();
		Screens.Save(ui.preview.texture, "natcam-photo");
	}

	static void Gallery(string picture)
	{
		NativeToolkit.PickFile = picture;
		// Switches to the camera scene and runs a frame before the gallery screen is built.
		SceneChanger.Instance().ChangeScene(SceneChanger.SCENE.CAMERA);
		Host.RunFrame();
		Screens.Gallery();
		Host.Settle();
		if (picture != null) Screens.Save(DataManager.Instance()._textureShot, "gallery-shot");
	}

	static void PrintEditor(UIEditor ui)
	{
		Console.WriteLine("mode " + ui._status + " \"" + ui.ModeText.text + "\", handles: flat " + Handles(ui._grabViewFlat) + ", clip " + Handles(ui._grabViewClip));
	}

	static string Handles(GrabView view)
	{
		// Prints each handle's local position, joined by spaces.
		return string.Join(" ", view._grabPoint.Select(g => "(" + g.transform.localPosition.x + "," + g.transform.localPosition.y + ")"));
	}

	static void Editor(string picture, string quadText, string templateFile)
	{
		var shot = Screens.Load(picture);
		DataManager.Instance().SetShotTexture(shot);
		// Expects eight numbers in TL, TR, BR, BL order. With no quad, a 640x480 shot gives
		// 0,0,640,0,640,480,0,480, which is the whole picture.
		float[] quad = quadText != null ? quadText.Split(',').Select(float.Parse).ToArray()
			: new float[] { 0, 0, shot.width, 0, shot.width, shot.height, 0, shot.height };
		SceneChanger.Instance().ChangeScene(SceneChanger.SCENE.EDITOR);
		Host.RunFrame();
		var ui = Screens.Editor(new Vector2(shot.width, shot.height), quad);
		Host.RunFrame();
		PrintEditor(ui);
		Console.WriteLine("next");
		ui.OnClickNext();
		PrintEditor(ui);
		// After the first next, the clip view's texture holds the flattened picture; the cast
		// allows PNG encoding and GetPixels.
		var flat = (Texture2D)ui._grabViewClip.GetComponent<UnityEngine.UI.RawImage>().texture;
		Screens.Save(flat, "editor-flat");

		var button = ui.ClipGuide.GetComponent<MatchTemplateButton>();
		var template = templateFile != null ? Screens.Load(templateFile) : null;
		if (template == null)
		{
			// The template is cut from the flat picture's upper-left part.
			template = new Texture2D(flat.width / 4, flat.height / 4);
			// GetPixels counts rows from the bottom. A 512x512 flat picture gives a 128x128 block
			// that starts at x 64 and y 320, covering rows 320 to 447.
			template.SetPixels(flat.GetPixels(flat.width / 8, flat.height * 5 / 8, template.width, template.height));
			// Apply uploads the copied pixels, so the texture has them when the match reads it.
			template.Apply();
		}
		button.matchTemplate.texture = template;
		Console.WriteLine("template match " + Size(button.matchTemplate.texture));
		// Invoking the Button runs MatchTemplateButton.OnClick, the listener that Screens.Editor
		// wired to it.
		ui.ClipGuide.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Screens.Save(button.resultImage.texture, "editor-match");

		// The stub server exists only for the image search and is stopped when the block ends.
		using (var server = AppServer.Start())
		{
			DataManager.BaseURL = server.BaseURL;
			// Code 100 prints the front list; any other code, such as 101, prints the back list.
			Receiver.OnMessage = code => Console.WriteLine("message " + code + ": " + string.Join(", ",
				(code == 100 ? DataManager.Instance().ListProduct : DataManager.Instance().ListProductBack).Select(p => p._id + " " + p._name)));
			// The Receiver sits on the editor's object so that Broadcast's SendMessage reaches it.
			ui.gameObject.AddComponent<Receiver>();
			Console.WriteLine("image search");
			ui.OnClickImageSearch();
			Host.Settle();
		}

		Console.WriteLine("next");
		ui.OnClickNext();
		Host.Settle();
		Screens.Save(ui._texLast, "editor-clip");
		Console.WriteLine("grab points kept: flat " + string.Join(" ", DataManager.Instance().LastFlatGrabPoints) +
			", clip " + string.Join(" ", DataManager.Instance().LastClipGrabPoints));

		Console.WriteLine("back from STRETCH");
		// Goes back, rebuilds the editor with a quad of zeros, and prints where the handles end
		// up.
		SceneChanger.Instance().ChangeSceneToBack();
		Host.RunFrame();
		ui = Screens.Editor(new Vector2(shot.width, shot.height), new float[8]);
		Host.RunFrame();
		PrintEditor(ui);
		Console.WriteLine("back");
		ui.OnClickBack();
		PrintEditor(ui);
		Console.WriteLine("back");
		ui.OnClickBack();
		Host.Settle();
	}

	static void Tools(string picture)
	{
		var tex = Screens.Load(picture);
		// Rotates by 30 with bilinear filtering.
		Screens.Save(TextureRotate.RotateTexture(tex, 30, FilterMode.Bilinear), "tools-rotated");
		Console.WriteLine("resized to " + Size(TextureAndMatUtil.ResizeTexture(tex)) + ", by maximum 256 to " +
			Size(TextureAndMatUtil.ResizeTextureByMaximum(tex, 256, 256)));
		Console.WriteLine("png for search: " + TextureAndMatUtil.TempImageToBytesArray(tex).Length + " bytes");
		// Writes a small JSON object, reads it back, and looks up height by its key.
		string json = MyJson.Write(new System.Collections.Generic.Dictionary<string, object> { { "width", tex.width }, { "height", tex.height } });
		Console.WriteLine("json " + json + " -> height " + MyJson.Read(json)["height"]);
	}
}
