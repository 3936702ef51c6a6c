using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// ~Manager는 관리자 / ~Handler는 행위자라는 느낌으로 쓰면 됩니다.
class SimulationTouchEventHandler : MonoBehaviour
{
	float zoomScale = 1f;

	bool imageClicked = false;  // 이미지 안 눌리면 => 스와이프 멈춤
	bool setPinch = false; //핀치줌 체크

	UnityEngine.Vector3 _oldPos;

	Vector2 firstPressPos;
	Vector2 secondPressPos;
	Vector2 currentSwipe;
	UISimulation simulation;
	ScrollRect sr;
	float srWidth;
	float srHeight;

	/// <summary>
	/// Sensitivity is a tenth of screen width: on a 1000 px screen a 100 px spread change adds 1.0
	/// to the zoom.
	/// </summary>
	float damping; // 제스처의 감도 조절
	public Text zoomScaleText;
	public GameObject ImageCover;
	public RectTransform _imageContent;
	public GameObject ImageManager;

	Vector2 pinchPosition = Vector3.zero;

	// ImageContent 초기화
	public void Initialize()
	{
		setZoomScale(1f);
		_imageContent.anchoredPosition = Vector2.zero;
		_imageContent.localPosition = Vector2.zero;
	}

	void Start()
	{
		simulation = GetComponent<UISimulation>();
		damping = Screen.width / 10;
		sr = ImageManager.GetComponent<ScrollRect>();
		srWidth = sr.GetComponent<RectTransform>().sizeDelta.x;
		srHeight = sr.GetComponent<RectTransform>().sizeDelta.y;
	}

	/// <summary>
	/// 핀치줌, 스와이프 터치 이벤트 처리
	/// </summary>
	void Update()
	{
		// One finger swipes only when not zoomed (1.001 tolerance) or when the press began on the
		// image; after a pinch, swiping stays off until the mouse button is released.
		if (Input.touchCount <= 1)	// 터치 1개 이하
		{
			//이미지가 확대되지 않은 상태 || 이미지 누른 상태면
			if (zoomScale <= 1.001f || imageClicked)
			{
				//스와이프 시작 (핀치 상태가 아니면)
				if (setPinch == false)
				{
					Swipe();
				}
			}

			if (Input.GetMouseButtonUp(0) && setPinch)
			{
				setPinch = false;
				imageClicked = false;
			}
		}
		else	//두손가락 이상이면
		{
			//핀치줌 시작
			MultiTouch();
		}
	}

	/// <summary>
	/// 스와이프 시 좌표를 이용해서 이전 옷감으로 넘어가고 다음 옷감으로 넘어감
	/// </summary>
	void Swipe()
	{
		// 누를 때 마우스 좌표 받기
		if (Input.GetMouseButtonDown(0))
		{
			firstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		}

		// 마우스 뗄 때 좌표 받아서 계산하여 이동
		if (Input.GetMouseButtonUp(0))
		{
			// Only releases that began with OnPointerDown on the image trigger a swipe.
			if (imageClicked)
			{
				imageClicked = false;
				secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

				//스와이프시 어디서 누르든 해당 위치를 (0,0) 기준으로 한 후 이동한 방향으로 설계하기 때문에 초반의	x,y변수들을 빼줌
				currentSwipe = new Vector2(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);

				// 움직임을 정규화
				currentSwipe.Normalize();

				// 움직임 구하기
				//왼쪽으로 움직였을때
				if (currentSwipe.x < 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
				{
					simulation.SwipeLeft();
				}

				//오른쪽으로 움직였을때
				if (currentSwipe.x > 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
				{
					simulation.SwipeRight();
				}
			}
		}
	}
	/// <summary>
	/// 두 손가락 드래그 시 1개 이상일 때 실행
	/// 핀치줌
	/// n개(변경가능)의 손가락이 터치한 상태에서 확대, 축소시 줌인, 줌아웃
	/// 두 손가락의 중심을 구해서 손가락이 움직인 중심으로 ImageManager가 같은 움직임을 취하게 구현됨
	///
	/// 이 기능을 이용해 모든 면을 하나의 함수로 처리함 -> 제스처의 중심이 확대, 축소됨
	/// ScrollRect scrollPosition 엔진 기능이 있었지만 GetMouseDown으로 구현되어 있어 사용불가
	/// 이로 미루어 보았을 때 Scale과 Anchored position을 계산하는것이 맞다고 판단함
	///
	/// 제스처의 중심을 주어진 범위 내부만큼 제한 (Scale 1 ~ 4)
	/// </summary>
	void MultiTouch()
	{
		setPinch = true;
		// 1번 터치, 2번 터치 받기
		Touch firstTouch = Input.GetTouch(0);
		Touch secondTouch = Input.GetTouch(1);

		// 터치의 이전 위치 받기
		UnityEngine.Vector2 firstOldPos = firstTouch.position - firstTouch.deltaPosition;
		UnityEngine.Vector2 secondOldPos = secondTouch.position - secondTouch.deltaPosition;
		// 터치의 이전 위치와 현재 위치의 거리
		float distOldPos = (firstOldPos - secondOldPos).magnitude;
		float distPos = (firstTouch.position - secondTouch.position).magnitude;

		// 줌 수준 조정
		float diff = distPos - distOldPos;
		// 감도 조절
		diff /= damping;

		float zoomScaleTemp = zoomScale;
		zoomScaleTemp += diff;
		// Zoom, 확대 축소 되는 함수
		setZoomScale(zoomScaleTemp);

		// The two fingers' average movement pans the scroll view; dividing by the view size turns
		// pixels into normalized position, scaled by 5 and clamped to 0..1.
		Vector2 diff1 = (firstTouch.deltaPosition + secondTouch.deltaPosition) / 2f;

		float multiplier = 5f;
		//터치한 방향대로 스크롤 되는 곳을 가로(normalized) 세로(normalized)의 위치 (* 조절을 해서 조금 더 빨리 다음 이미지로 넘어가도록 설정)
		float horizontalPosTemp = sr.horizontalNormalizedPosition - multiplier * diff1.x / srWidth;
		sr.horizontalNormalizedPosition = Mathf.Clamp(horizontalPosTemp, 0f, 1f);
		float verticalPosTemp = sr.verticalNormalizedPosition - multiplier * diff1.y / srHeight;
		sr.verticalNormalizedPosition = Mathf.Clamp(verticalPosTemp, 0f, 1f);
	}

	/// <summary>
	/// 핀치줌, 이미지 줌인 줌아웃 시 아래 두 가지 항목이 변경됨
	/// 1. zoom text가 표시됨
	/// 2. 이미지 확대(크기 증가) or 축소(크기 감소)의 개념이 아닌 실제 이미지의 크기 조정 (크기 증가는 Scale(1+, 1+, 1))
	/// </summary>
	public void setZoomScale(float value)
	{
		// Zoom is held between 1 and 4; under 1.01 the label is cleared and the cover shown, so
		// values within 0.01 of 1 count as unzoomed.
		zoomScale = value;
		//간이 Clamp (<Mathf.Clamp(param, min, max)> 와 동일)
		zoomScale = Mathf.Min(zoomScale, 4f);
		zoomScale = Mathf.Max(zoomScale, 1f);

		if (zoomScale < 1.01f)
		{
			zoomScaleText.text = null;
			ImageCover.SetActive(true);
		}
		else
		{
			zoomScaleText.text = zoomScale.ToString("F") + "x";
			ImageCover.SetActive(false);
		}

		_imageContent.localScale = new Vector3(zoomScale, zoomScale, 1);
	}

	public void OnPointerDown()
	{
		imageClicked = true;
	}
}
