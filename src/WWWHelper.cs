using UnityEngine;

/// <summary>
/// Runs DataManager's download coroutines in the scene.
/// </summary>
public class WWWHelper : MonoBehaviour
{
}
