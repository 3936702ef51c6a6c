/// <summary>
/// Resize rates; each value is its toggle's index in ResizePanelController.
/// </summary>
public enum ResizeRate
{
    SMALL = 0,
    DEFAULT = 1,
    LARGE = 2
}
