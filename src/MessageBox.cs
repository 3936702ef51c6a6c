/*
 * Shows one yes/no panel through the scene's Instance, keeping the two callbacks until a button
 * hides the panel and runs the matching one; a second Show before an answer replaces the earlier
 * callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Yes/no box; the one in the scene is Instance.
/// </summary>
public class MessageBox : MonoBehaviour
{
    public static MessageBox Instance { get; private set; }

    public Text Message, Title;
    public GameObject Panel;

    System.Action onYes, onNo;

    void Awake()
    {
        Instance = this;
    }

    public void Show(string message, string title, System.Action onYes, System.Action onNo)
    {
        Message.text = message;
        Title.text = title;
        this.onYes = onYes;
        this.onNo = onNo;
        Panel.SetActive(true);
    }

    public void OnClickYes()
    {
        Answer(onYes);
    }

    public void OnClickNo()
    {
        Answer(onNo);
    }

    void Answer(System.Action action)
    {
        // Hidden before the callback runs, so a callback that calls Show again leaves the new box
        // open.
        Panel.SetActive(false);
        if (action != null)
            action();
    }
}
