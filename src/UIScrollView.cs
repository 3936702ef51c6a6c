using UnityEngine;

/// <summary>
/// Scroll view that closes by hiding itself.
/// </summary>
public class UIScrollView : MonoBehaviour
{
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
