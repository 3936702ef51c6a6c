using UnityEngine;
using UnityEngine.UI;

public class ResizePanelController : MonoBehaviour
{
	public Toggle[] toggles;

	// 초기 상태로 설정
	public void SetResizeButtonToDefault()
	{
		// Index 1 is treated as the default resize option.
		toggles[1].isOn = true;
	}

	// rate에 해당하는 버튼 활성화
	public void FocusResizeButtonOn(ResizeRate rate)
	{
		// The enum value is used directly as the toggle index, so ResizeRate values must match
		// toggle order.
		toggles[(int)rate].isOn = true;
	}
}
