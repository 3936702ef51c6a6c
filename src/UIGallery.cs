/*
 * Opens the native image picker on start, then either goes back to the previous scene when the
 * pick yields no texture or the path "Cancelled", or stores the picked texture and opens the
 * viewer scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGallery : MonoBehaviour
{
#pragma warning disable 0649
    public Texture2D _texTestImage;
#pragma warning restore 0649

    void Start()
    {
        NativeToolkit.OnImagePicked += OnImagePicked;
        NativeToolkit.PickImage();
    }
    private void OnDisable()
    {
        // The event is static, so removing the handler here stops a disabled or destroyed gallery
        // from still reacting to later picks.
        NativeToolkit.OnImagePicked -= OnImagePicked;
    }

    private void OnImagePicked(Texture2D i_tex, string i_path)
    {
        if (i_tex == null || i_path.CompareTo("Cancelled") == 0)
        {
            SceneChanger.Instance().ChangeSceneToBack();
        }
        else
        {
            DataManager.Instance().SetShotTexture(i_tex);
            SceneChanger.Instance().ChangeScene(SceneChanger.SCENE.VIEWER, true);
        }
    }
}
