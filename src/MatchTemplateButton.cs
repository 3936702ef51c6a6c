using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Clip guide button: finds the template in the picture being clipped and shows the outlined copy.
/// </summary>
public class MatchTemplateButton : MonoBehaviour
{
    public MatchTemplate matchTemplate;
    /// <summary>
    /// The clip view, whose picture is being clipped.
    /// </summary>
    public GrabView grabView;
    public RawImage resultImage;

    public void Initialize()
    {
        resultImage.gameObject.SetActive(false);
    }

    public void OnClick()
    {
        Texture2D source = (Texture2D)grabView.GetComponent<RawImage>().texture;
        StartCoroutine(matchTemplate.Find(source, matchTemplate.texture));
        resultImage.texture = matchTemplate.resultTexture;
        resultImage.gameObject.SetActive(true);
    }
}
