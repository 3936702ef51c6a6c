/*
 * Drives the camera screens from start to finish. Each test writes a generated picture to a file
 * and sets it as what the webcam, NatCam or gallery pick will deliver. It then builds a screen,
 * runs frames, presses Next or opens the gallery, and checks the scene reached, the size and
 * orientation of the stored shot and any alert. The tests expect portrait frames to be fitted and
 * landscape and NatCam photos to be turned clockwise. With no camera, nothing opens.
 */
using System.IO;
using NatCamU.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CameraTests : TestBase
{
	/// <summary>
	/// Tests identify the scene they end in by its name, e.g. EDITOR, FLAT, VIEWER, CAMERA or Main.
	/// </summary>
	static string Scene() => SceneManager.GetActiveScene().name;

	[Fact]
	public void NextSavesThePortraitShotFittedToTheScreenAndOpensTheEditor()
	{
		// The expected 778x1080 fits the whole frame scaled by 1080/1500 = 0.72: 1080 x 0.72 =
		// 777.6, which the assertion expects as 778.
		WebCamTexture.PictureFile = Picture(1080, 1500, (x, y) => new Color(x / 1080f, y / 1500f, 0, 1));
		var ui = Screens.Camera();
		Host.RunFrame();
		ui.OnClickNext();
		Host.Settle();
		Assert.Equal("EDITOR", Scene());
		Assert.Equal(778, DataManager.Instance()._textureShot.width);
		Assert.Equal(1080, DataManager.Instance()._textureShot.height);
	}

	[Fact]
	public void ALandscapeShotIsTurnedClockwiseAndSavedToTheGallery()
	{
		string saved = null;
		// The handler is kept in a variable so the same delegate can be taken off the static event
		// afterwards; otherwise later tests would still write into this closure.
		System.Action<string> onSaved = p => saved = p;
		NativeToolkit.OnImageSaved += onSaved;
		// Only the top-left quarter is red.
		WebCamTexture.PictureFile = Picture(1500, 1080, (x, y) => new Color(x < 750 && y >= 540 ? 1 : 0, 0, 0));
		var ui = Screens.Camera();
		Host.RunFrame();
		ui.OnClickNext();
		Host.Settle();
		NativeToolkit.OnImageSaved -= onSaved;
		var file = Screens.Load(saved);
		// Turned clockwise, the 1500x1080 frame becomes 1080x1500 and its top-left quarter moves
		// to the top right. So (1000, 1400), near the top right with rows counted from the bottom,
		// is red, and (80, 1400) at the top left is not.
		Assert.Equal((1080, 1500), (file.width, file.height));
		Assert.Equal(1, file.GetPixel(1000, 1400).r);
		Assert.Equal(0, file.GetPixel(80, 1400).r);
		// Only the start of the alert is checked, because the saved file name continues past this
		// fixed prefix.
		Assert.StartsWith("이미지가 저장되었습니다.: /DPing/DPingCamera/DPingCamera_", NativeToolkit.LastAlert);
		Assert.Equal("EDITOR", Scene());
	}

	[Fact]
	public void WithoutACameraStartAndNextAlertAndNothingOpens()
	{
		// The shot is cleared first so that the null check at the end shows Next stored nothing;
		// no picture file is set here.
		DataManager.Instance().SetShotTexture(null);
		var ui = Screens.Camera();
		Host.RunFrame();
		Assert.Equal("오류: 사용 가능한 카메라가 없습니다.", NativeToolkit.LastAlert);
		ui.OnClickNext();
		Host.Settle();
		// This alert is worded differently from the one raised at start, so each assertion shows
		// which step raised it.
		Assert.Equal("오류: 현재 사용 가능한 카메라가 없습니다.", NativeToolkit.LastAlert);
		// Next did not leave the Main scene.
		Assert.Equal("Main", Scene());
		Assert.Null(DataManager.Instance()._textureShot);
	}

	[Fact]
	public void OnAnIPhoneTheShotIsTheMiddleCropFittedAndShown()
	{
		// Switching the platform makes the screen show the iOS camera view instead of the webcam
		// image, as the next assertion checks.
		Application.platform = RuntimePlatform.IPhonePlayer;
		WebCamTexture.PictureFile = Picture(1080, 1500, (x, y) => new Color(0, y / 1500f, 0));
		var ui = Screens.Camera();
		Host.RunFrame();
		Assert.True(ui.iosCamera.gameObject.activeSelf && !ui.camImage.gameObject.activeSelf);
		ui.OnClickNext();
		Host.Settle();
		var shot = DataManager.Instance()._textureShot;
		Assert.Equal((997, 1080), (shot.width, shot.height));
		// The crop starts at row (1500 - 1171) / 2 = 164.
		Assert.InRange(shot.GetPixel(500, 0).g, 0.1f, 0.12f);
		// The iOS result view must show the same texture object as the stored shot.
		Assert.Same(shot, ui.iosResult.texture);
		Assert.True(ui.iosResult.gameObject.activeSelf);
	}

	[Fact]
	public void NatCamPhotoIsTurnedClockwiseAndSavedOnlyOnYes()
	{
		// One red pixel at row 2, column 5 (rows from the top).
		NatCam.PictureFile = Picture(30, 20, (x, y) => new Color(x == 5 && y == 17 ? 1 : 0, 0, 0));
		string saved = null;
		System.Action<string> onSaved = p => saved = p;
		NativeToolkit.OnImageSaved += onSaved;
		// The flow runs twice, answering No and then Yes. The stored shot is reset each time so
		// the last assertion sees only this pass.
		foreach (bool yes in new[] { false, true })
		{
			DataManager.Instance().SetShotTexture(null);
			var ui = Screens.NatCamera();
			Host.RunFrames(2);
			Assert.Equal(30, ui.preview.texture.width);
			ui.OnClickNext();
			// After Next, the preview already holds the turned photo, before the question is
			// answered.
			var photo = (Texture2D)ui.preview.texture;
			Assert.Equal((20, 30), (photo.width, photo.height));
			// Turned clockwise, a pixel at column c and row r from the top of a picture H high
			// moves to column H-1-r and row c from the top. Here that gives column 20-1-2 = 17 and
			// row 5 from the top, which is y = 30-1-5 = 24 counted from the bottom.
			Assert.Equal(1, photo.GetPixel(17, 24).r);
			Assert.Equal("사진을 저장하시겠습니까?", MessageBox.Instance.Message.text);
			if (yes) MessageBox.Instance.OnClickYes(); else MessageBox.Instance.OnClickNo();
			Host.Settle();
			// No goes back to CAMERA with nothing saved or stored; Yes goes on to FLAT with the
			// file saved and the photo kept as the shot.
			Assert.Equal(yes ? "FLAT" : "CAMERA", Scene());
			Assert.Equal(yes, saved != null && File.Exists(saved));
			Assert.Equal(yes ? photo : null, DataManager.Instance()._textureShot);
		}
		NativeToolkit.OnImageSaved -= onSaved;
	}

	[Fact]
	public void GalleryPickOpensTheViewerAndCancelGoesBack()
	{
		NativeToolkit.PickFile = Picture(40, 30, (x, y) => new Color(0, 0, 1));
		// The test starts from FLAT, which is where the cancelled pick below is expected to
		// return.
		SceneChanger.Instance().ChangeScene(SceneChanger.SCENE.FLAT);
		Host.RunFrame();
		Screens.Gallery();
		Host.Settle();
		Assert.Equal("VIEWER", Scene());
		Assert.Equal((40, 30), (DataManager.Instance()._textureShot.width, DataManager.Instance()._textureShot.height));
		// With no file to pick, the gallery is cancelled.
		NativeToolkit.PickFile = null;
		Screens.Gallery();
		Host.Settle();
		Assert.Equal("FLAT", Scene());
	}
}
