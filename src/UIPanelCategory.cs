using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Category panel: the chosen tag's name and the list that drops down.
/// </summary>
public class UIPanelCategory : MonoBehaviour
{
    public Text Label;
    public UIScrollView ScrollView;
}
