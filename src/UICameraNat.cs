/*
 * Runs a rear-camera preview through NatCam with tap-to-focus, captures a still on Next, and shows
 * it turned a quarter clockwise. A dialog then asks whether to save. Yes stores the texture and
 * writes a PNG, then moves to the flat scene from OnImageSaved. No reloads the camera scene. The
 * saveImage flag is reset when the camera starts and set once a photo arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NatCamU.Core;
using NatCamU.Core.UI;
using UnityEngine.SceneManagement;
using OpenCVForUnity;

public class UICameraNat : MonoBehaviour
{
	bool saveImage;
	public Texture2D debugImage;
	public RawImage preview;
	public NatCamPreview cameraPreview;
	public RawImage shotCover;
	Texture2D photo;

	void Start()
	{
		// Configure device camera
		NatCam.Camera = DeviceCamera.RearCamera;
		NatCam.Camera.SetPreviewResolution(ResolutionPreset.Photo);
		NatCam.Camera.SetPhotoResolution(ResolutionPreset.HD);
		NatCam.Camera.SetFramerate(60f);
		NatCam.Play();
		// The handlers are attached after Play, and the preview texture is bound in OnStart once
		// the camera reports that it is running.
		NatCam.OnStart += OnStart;
		NatCam.OnFrame += OnFrame;
	}

	void OnStart()
	{
		preview.texture = NatCam.Preview;
		saveImage = false;
	}

	void OnFrame()
	{
		// Each touch sets focus in normalized 0–1 screen coordinates; for example, a touch at
		// (540, 960) on a 1080x1920 screen gives (0.5, 0.5).
		foreach (Touch touch in Input.touches)
			NatCam.Camera.SetFocus(new Vector2(touch.position.x / Screen.width, touch.position.y / Screen.height));
	}

	void OnDestroy()
	{
		if (photo != null)
		{
			GameObject.Destroy(photo);
			photo = null;
		}

		NatCam.Release();
	}

	/// <summary>
	/// Raises the capture button event.
	/// Captures a photo from the camera
	/// When the photo is ready, `OnPhoto` will be called with the captured texture
	/// </summary>
	public void OnClickNext()
	{
		// The previous capture is destroyed before a new one is requested, so repeated shots do
		// not pile up textures.
		if (photo != null)
		{
			GameObject.Destroy(photo);
			photo = null;
		}
		NatCam.CapturePhoto(OnPhoto);
		// The cover flashes for 0.1 s as shutter feedback, whether or not the capture has
		// finished.
		StartCoroutine(ShotCoverOnOff());
	}
	
	/// <summary>
	/// When the photo is ready, it is stored in `photo`, rotated and shown on `preview`
	/// </summary>
	/// <param name="photo">Photo.</param>
	void OnPhoto(Texture2D photo, Orientation orientation)
	{
		this.photo = photo;
		// The rotated copy is shown and saved, while the raw photo stays in the field so that it
		// can be destroyed later.
		Texture2D t_texture = Rotate90Degree(photo);
		preview.texture = t_texture;

		// The flag is set before the dialog so that SavePNGImage writes a file if the user chooses
		// to save.
		saveImage = true;
		MessageBox.Instance.Show("사진을 저장하시겠습니까?", null, () => {
			StartCoroutine(SaveImageHelper(t_texture));
		}, ()=> {
			SceneChanger.Instance().ChangeScene(SceneChanger.SCENE.CAMERA, false);
		});
	}

	IEnumerator ShotCoverOnOff()
	{
		shotCover.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.1f);
		shotCover.gameObject.SetActive(false);
	}

	public void OnClickBack()
	{
		SceneChanger.Instance().ChangeSceneToBack();
	}

	IEnumerator SaveImageHelper(Texture2D texture)
	{
		SavePNGImage(texture);

		yield return new WaitForEndOfFrame();
		// Because saveImage was set in OnPhoto, the scene change is normally left to OnImageSaved.
		if (saveImage == false)
		{
			SceneChanger.Instance().ChangeScene(SceneChanger.SCENE.FLAT, true);
		}
	}

	/// <summary>
	/// Transpose followed by a horizontal flip turns the photo a quarter clockwise.
	/// </summary>
	Texture2D Rotate90Degree(Texture2D texture)
	{
		Mat rgbaMat = new Mat(texture.height, texture.width, CvType.CV_8UC3);
		Utils.texture2DToMat(texture, rgbaMat);
		Core.transpose(rgbaMat, rgbaMat);
		Core.flip(rgbaMat, rgbaMat, 1);
		Texture2D srcTexture = new Texture2D(texture.height, texture.width);
		Utils.matToTexture2D(rgbaMat, srcTexture);
		return srcTexture;
	}

	private void SavePNGImage(Texture2D image)
	{
		DataManager.Instance().SetShotTexture(image);
		if (saveImage)
		{
			ulong t_fileName = (ulong)System.DateTime.Now.ToBinary();
			NativeToolkit.OnImageSaved += OnImageSaved;
			// The file name ends in the current time converted by ToBinary to an unsigned number.
			NativeToolkit.SaveImage(image, "DPing/DPingCamera/DPingCamera_" + t_fileName, "png");
		}
	}

	void OnImageSaved(string i_path)
	{
		// The handler detaches itself, shows the saved folder and then opens the flat scene.
		NativeToolkit.OnImageSaved -= OnImageSaved;
		string directory = DataManager.StringTrimmerForFileAndFolder(i_path, "/DPing");
		NativeToolkit.ShowAlert("이미지가 저장되었습니다.", directory, null, "Ok");
		SceneChanger.Instance().ChangeScene(SceneChanger.SCENE.FLAT, true);
	}
}
