using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIEditor : MonoBehaviour
{
	/// <summary>
	/// The Editor Status
	/// </summary>
	public enum STATUS { NONE = -1, FLAT, CLIP, STRETCH };

	/// <summary>
	/// The object flat pattern.
	/// </summary>
	public GameObject _objFlatPattern;
	/// <summary>
	/// The object clip pattern.
	/// </summary>
	public GameObject _objClipPattern;

	/// <summary>
	/// The status.
	/// </summary>
	public STATUS _status;

	/// <summary>
	/// The grab flat.
	/// </summary>
	public GrabView _grabViewFlat;
	/// <summary>
	/// The grab clip.
	/// </summary>
	public GrabView _grabViewClip;

	/// <summary>
	/// The original texture.
	/// </summary>
	public Texture2D _texOrig = null;

	/// <summary>
	/// The texture of last.
	/// </summary>
	public Texture2D _texLast = null;

	public GameObject ClipGuide;
	bool clipFirst = true;
	Vector3[] firstClipGrab = new Vector3[4];

	public UITutorial Tutorial_Flat;
	public UITutorial Tutorial_Clip;

	public Text ModeText;

	public ImageSearchModule imageSearchModule;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		DataManager.Instance().SignupToWWWHelper();
		Texture2D tex = DataManager.Instance()._textureShot;
		if (tex != null)
		{
			// The shot is copied through PNG into _texOrig. LoadImage resizes _texOrig to the
			// shot's size, and _texOrig must already be assigned.
			byte[] t_tex = tex.EncodeToPNG();
			var t_b = this._texOrig.LoadImage(t_tex);
			this._texOrig.Apply();
		}
		// 처음에는 아무 패턴도 없이 원본만 나온다.
		_objFlatPattern.SetActive(false);
		_objClipPattern.SetActive(false);

		// Records the starting clip handle positions so that later visits to CLIP begin from them.
		// firstClipGrab holds only 4 entries.
		for (int i = 0; i < _grabViewClip._grabPoint.Length; i++)
		{
			firstClipGrab[i] = _grabViewClip._grabPoint[i].transform.position;
		}

		// Coming back from STRETCH, both views are restored and CLIP opens directly. Because
		// clipFirst is still true, the restored clip handles are kept.
		if (SceneChanger.Instance().GetPrevScene() == SceneChanger.SCENE.STRETCH)
		{
			_grabViewFlat.Initialize(true);
			_grabViewClip.Initialize(true);
			ChangeStatus(STATUS.CLIP, false);
		}
		else
		{

			ChangeStatus(STATUS.FLAT, true);
		}
	}

	/// <summary>
	/// Raises the back button event.
	/// </summary>
	public void OnClickBack()
	{
		if (_status != STATUS.NONE)
		{
			ChangeStatus((STATUS)(_status - 1), false);
		}
	}

	/// <summary>
	/// Raises the next button event.
	/// </summary>
	public void OnClickNext()
	{
		ChangeStatus((STATUS)(_status + 1));
	}

	public void OnClickImageSearch()
	{
		imageSearchModule.RequestTempImageSearch(_texOrig);
	}

	/// <summary>
	/// Changes the status.
	/// </summary>
	/// <param name="i_nextStatus">I next status.</param>
	/// <param name="i_isNextStep">If set to <c>true</c> i is next step.</param>
	void ChangeStatus(STATUS i_nextStatus, bool i_isNextStep = true)
	{
		_status = i_nextStatus;

		// The guide is hidden and reset on every change; only CLIP shows it again.
		ClipGuide.SetActive(false);
		ClipGuide.GetComponent<MatchTemplateButton>().Initialize();

		switch (i_nextStatus)
		{
			case STATUS.NONE:
				SceneChanger.Instance().ChangeSceneToBack();
				break;
			case STATUS.FLAT:
				Tutorial_Flat.ActiveTutorialOnFirstAttempt();
				_objFlatPattern.SetActive(true);
				_objClipPattern.SetActive(false);
				ModeText.text = "이미지 평탄화";
				break;
			case STATUS.CLIP:
				if (clipFirst)
				{
					clipFirst = false;
				}
				else
				{
					for (int i = 0; i < _grabViewClip._grabPoint.Length; i++)
					{
						_grabViewClip._grabPoint[i].transform.position = firstClipGrab[i];
					}
				}
				Tutorial_Clip.ActiveTutorialOnFirstAttempt();
				// Flattening is applied on entry, so clipping works on the flattened image.
				_grabViewFlat.TextureFlat();
				ClipGuide.SetActive(true);
				_objClipPattern.SetActive(true);
				_objFlatPattern.SetActive(false);
				ModeText.text = "원리핏 추출";

				break;
			case STATUS.STRETCH:
				DataManager.Instance().SetTempTexture(_texLast);
				_grabViewClip.TextureFlat();
				// 현재 원본의 Glab 꼭지점 위치, 클립 위치 저장
				if (!_grabViewFlat.loadGrabState)
                {
					for (int i = 0; i < _grabViewFlat._grabPoint.Length; i++)
					{
						DataManager.Instance().LastFlatGrabPoints[i] = _grabViewFlat._grabPoint[i].transform.position;
					}
				}
				for (int i = 0; i < _grabViewClip._grabPoint.Length; i++)
				{
					DataManager.Instance().LastClipGrabPoints[i] = _grabViewClip._grabPoint[i].transform.position;
				}

				SceneChanger.Instance().ChangeScene(SceneChanger.SCENE.STRETCH);
				break;
		}
	}
}
