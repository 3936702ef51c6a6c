using UnityEngine;

/// <summary>
/// A tutorial that shows only the first time ever.
/// </summary>
public class UITutorial : MonoBehaviour
{
    public void ActiveTutorialOnFirstAttempt()
    {
        string key = "Tutorial_" + gameObject.name;
        gameObject.SetActive(!PlayerPrefs.HasKey(key));
        PlayerPrefs.SetInt(key, 1);
    }
}
