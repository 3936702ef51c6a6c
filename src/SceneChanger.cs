using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Changes scenes by name; a next step is remembered so that back returns to the scene before it.
/// </summary>
public class SceneChanger
{
    public enum SCENE { NONE = -1, CAMERA, FLAT, EDITOR, STRETCH, VIEWER }

    static SceneChanger _instance;

    public static SceneChanger Instance()
    {
        if (_instance == null) _instance = new SceneChanger();
        return _instance;
    }

    public string _exString = "";
    SCENE _curScene = SCENE.NONE;
    SCENE _prevScene = SCENE.NONE;
    Stack<SCENE> _history = new Stack<SCENE>();

    public void ChangeScene(SCENE i_scene, bool i_isNextStep = true)
    {
        if (i_isNextStep) _history.Push(_curScene);
        LoadScene(i_scene);
    }

    /// <summary>
    /// Goes back to the scene before the last next step (NONE when there is none).
    /// </summary>
    public void ChangeSceneToBack()
    {
        LoadScene(_history.Count > 0 ? _history.Pop() : SCENE.NONE);
    }

    public SCENE GetPrevScene()
    {
        return _prevScene;
    }

    void LoadScene(SCENE i_scene)
    {
        _prevScene = _curScene;
        _curScene = i_scene;
        SceneManager.LoadScene(i_scene.ToString());
    }
}
