/*
 * Shows a live rear-camera feed, and when Next is pressed it freezes the current frame into a
 * texture, shrinks it to fit the screen, turns it upright and saves it. Start picks a device and
 * binds a WebCamTexture to one of two RawImages, chosen by platform. OnClickNext copies the frame
 * and stops the camera; on iOS it also crops the frame to a centred portrait band. SaveImage then
 * sets the shared saveImage flag and runs a coroutine that resizes, rotates and hands the texture
 * to SavePNGImage. The move to the editor scene happens in OnImageSaved, once the native save
 * reports its path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using OpenCVForUnity;

/// <summary>
/// UI camera.
/// </summary>
public class UICamera : MonoBehaviour
{
	/// <summary>
	/// The tex cam.
	/// </summary>
	WebCamTexture _texCam = null;

	/// <summary>
	/// The tex origin.
	/// </summary>
	public Texture2D _texOrigin = null;

	/// <summary>
	/// The image that displays the Live view.
	/// </summary>
	public RawImage camImage = null;

	public RawImage iosCamera = null;
	public RawImage iosResult = null;

	Texture2D inputTexture;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		// iOS has its own image for the live view and another for the result, which stays hidden
		// until a shot is taken.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			camImage.gameObject.SetActive(false);
			iosCamera.gameObject.SetActive(true);
			iosResult.gameObject.SetActive(false);
		}
		else
		{
			camImage.gameObject.SetActive(true);
			iosCamera.gameObject.SetActive(false);
			iosResult.gameObject.SetActive(false);
		}

		var devices = WebCamTexture.devices;
		if (devices.Length > 0)
		{
			// The first device is the fallback, and the loop swaps in the first rear-facing one,
			// so a phone with only a front camera still gets a feed.
			WebCamDevice device = devices[0];
			foreach (var d in devices)
			{
				if (d.isFrontFacing == false)
				{
					device = d;
					break;
				}
			}
			// 1500x1080 at 12 fps is only a request; later code reads the real size from
			// _texCam.width and _texCam.height.
			this._texCam = new WebCamTexture(device.name, 1500, 1080, 12);
			this._texCam.Play();

			// Bind camera
			if (_texCam.isPlaying)
			{
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					iosCamera.texture = this._texCam;
				}
				else
				{
					camImage.texture = this._texCam;
				}
			}
			else
			{
				// If the camera did not start, no texture is bound and Start returns before
				// saveImage is reset.
				NativeToolkit.ShowAlert("오류", "카메라를 실행하지 못했습니다.", null, "Ok");
				return;
			}
			saveImage = false;
		}
		else
		{
			NativeToolkit.ShowAlert("오류", "사용 가능한 카메라가 없습니다.", null, "Ok");
			return;
		}
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
		if (this._texCam != null)
			this._texCam.Stop();
	}

	/// <summary>
	/// Raises the next button event.
	/// </summary>
	public void OnClickNext()
	{
		if (_texCam != null)
		{
			// The pixels are copied before Stop, so the last live frame is kept.
			inputTexture = new Texture2D(_texCam.width, _texCam.height);
			inputTexture.SetPixels(_texCam.GetPixels());
			inputTexture.Apply();

			_texCam.Stop();
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				// hControl is true for a landscape frame; t_width and t_height are then the
				// portrait size after a quarter turn.
				bool hControl = inputTexture.width > inputTexture.height ? true : false;
				int t_width = hControl ? inputTexture.height : inputTexture.width;
				int t_height = hControl ? inputTexture.width : inputTexture.height;
				// The band height is 12.5/16 of the portrait height. For example, a 1500x1080
				// frame gives t_width 1080, t_height 1500 and resizeTo (int)(93.75 * 12.5) = 1171.
				int resizeTo = (int)((t_height / 16f) * 12.5f);

				Color[] pixels = inputTexture.GetPixels(0, 0, inputTexture.width, inputTexture.height);
				Texture2D tmpTexture = new Texture2D(t_width, t_height);

				if (hControl)
				{
					Mat rgbaMat = new Mat(inputTexture.height, inputTexture.width, CvType.CV_8UC3);
					Utils.texture2DToMat(inputTexture, rgbaMat);
					// A transpose followed by a horizontal flip turns the frame a quarter
					// clockwise, making it portrait.
					Core.transpose(rgbaMat, rgbaMat);
					Core.flip(rgbaMat, rgbaMat, 1);
					Utils.matToTexture2D(rgbaMat, tmpTexture);
				}
				else
				{
					tmpTexture.SetPixels(pixels);
					tmpTexture.Apply();
				}
				// The resize only sets inputTexture to the band size; its pixels are overwritten
				// right after from tmpTexture.
				inputTexture.Resize(t_width, resizeTo);
				// x is the bottom row of the vertically centred band; in the example above (1500 -
				// 1171) / 2 = 164, so rows 164 to 1334 are kept.
				int x = (t_height - resizeTo) / 2;
				Color[] newPixels = tmpTexture.GetPixels(0, x, t_width, resizeTo);
				inputTexture.SetPixels(newPixels);
				inputTexture.Apply();

				Destroy(tmpTexture);

				iosResult.gameObject.SetActive(true);
				iosCamera.gameObject.SetActive(false);
				iosResult.texture = inputTexture;
			}
			else
			{
				camImage.texture = inputTexture;
			}
		}
		else
		{
			NativeToolkit.ShowAlert("오류", "현재 사용 가능한 카메라가 없습니다.", null, "Ok");
			return;
		}
		SaveImage(inputTexture);
	}

	/// <summary>
	/// Raises the back button event.
	/// </summary>
	public void OnClickBack()
	{
		SceneChanger.Instance().ChangeSceneToBack();
	}

	bool saveImage;

	void SaveImage(Texture2D texture)
	{
		saveImage = true;
		StartCoroutine(SaveImage(texture, 100));
	}

	IEnumerator SaveImage(Texture2D texture, float i_quality)
	{
		// The first pass caps the width at the long screen side, and the second caps the height at
		// the short side. With a 1080x1920 screen and a 1080x1171 texture, only the second pass
		// runs: ratio is about 1.084, and the result is ceil(1080 / 1.084) = 997 wide by 1080
		// high.
		int t_maxLength = Mathf.Max(Screen.height, Screen.width);
		int t_minLength = Mathf.Min(Screen.height, Screen.width);
		float ratio = ((float)texture.height) / texture.width;

		if (texture.width > t_maxLength)
		{
			TextureScale.Bilinear(texture, t_maxLength, Mathf.CeilToInt(t_maxLength * ratio));
		}

		if (texture.height > t_minLength)
		{
			TextureScale.Bilinear(texture, Mathf.CeilToInt(t_minLength / ratio), t_minLength);
		}

		yield return new WaitForEndOfFrame();

		// Rotate90Degree returns a new texture, so the rotated copy is the one that is saved.
		if (texture.width > texture.height)
		{
			texture = Rotate90Degree(texture);
		}
		SavePNGImage(texture);

		yield return new WaitForEndOfFrame();
		// The scene changes here only when saveImage is false; otherwise OnImageSaved changes it
		// after the save completes.
		if (saveImage == false)
		{
			SceneChanger.Instance().ChangeScene(SceneChanger.SCENE.EDITOR, true);
		}
	}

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
		// The texture goes to DataManager whatever the flag is, so the next scene can read it; a
		// file is written only when saveImage is true.
		DataManager.Instance().SetShotTexture(image);
		if (saveImage) {
			ulong t_fileName = (ulong)System.DateTime.Now.ToBinary();
			// The handler is attached before the save starts, so the callback cannot be missed.
			NativeToolkit.OnImageSaved += OnImageSaved;
			NativeToolkit.SaveImage(image, "DPing/DPingCamera/DPingCamera_" + t_fileName, "png");
		}
	}

	private void OnClickYes()
	{
		SaveImage(inputTexture);
	}

	private void OnClickNo()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name );
	}

	void OnImageSaved(string i_path)
	{
		// The handler detaches itself so that repeated saves do not stack handlers.
		NativeToolkit.OnImageSaved -= OnImageSaved;
		string directory = DataManager.StringTrimmerForFileAndFolder(i_path, "/DPing");
		NativeToolkit.ShowAlert("이미지가 저장되었습니다.", directory, null, "Ok");
		SceneChanger.Instance().ChangeScene(SceneChanger.SCENE.EDITOR, true);
	}
}
