/*
 * Keeps the four drag-mode buttons mutually exclusive and mirrors them into ImageControler's mode
 * flags. Pressing an inactive mode's button clears all modes, turns that one on and shows the off
 * sprite on it. Pressing the active one just clears everything.
 */
using UnityEngine;
using UnityEngine.UI;
public class PanelControl : MonoBehaviour
{
    public ImageControler imageControler;
    #region Button
    public Button move;
    public Button rotate, resize, edgeedit;
    public Sprite on, off;
    #endregion


    /// <summary>
    /// Buttion listener
    /// </summary>
    public void OnClickMove()
    {
        // Clearing first matters: another flag left set could win in ImageControler.OnDrag, where
        // resize and rotate take priority over move.
        if (imageControler.IsMove)
        {
            AllButtonInteractSet();
        }
        else
        {
            AllButtonInteractSet();
            imageControler.IsMove = true;
            move.image.sprite = off;
        }
    }
    public void OnClickRotate()
    {
        if (imageControler.IsRotate)
        {
            AllButtonInteractSet();
        }
        else
        {
            AllButtonInteractSet();
            imageControler.IsRotate = true;
            rotate.image.sprite = off;
        }
    }
    public void OnClickResize()
    {
        if (imageControler.IsResize)
        {
            AllButtonInteractSet();
        }
        else
        {
            AllButtonInteractSet();
            imageControler.IsResize = true;
            resize.image.sprite = off;
        }
    }
    public void OnClickEdgeEdit()
    {
        if (imageControler.IsEdgeEdit)
        {
            AllButtonInteractSet();
        }
        else
        {
            AllButtonInteractSet();
            imageControler.IsEdgeEdit = true;
            edgeedit.image.sprite = off;
        }
    }

    public void OnClickResetMask()
    {
        //init Two pattern mask, 
        imageControler.ResetMask();
    }


    private void AllButtonInteractSet()
    {
        // Resets all four flags and shows the on sprite on every button, leaving no drag mode
        // active.
        imageControler.IsRotate = false;
        imageControler.IsResize = false;
        imageControler.IsEdgeEdit = false;
        imageControler.IsMove = false;
        rotate.image.sprite = on;
        resize.image.sprite = on;
        edgeedit.image.sprite = on;
        move.image.sprite = on;
    }


    /// <summary>
    /// panel active of false
    /// </summary>
    /// <param name="interact"></param>
    public void SetPanelInteract(bool interact)
    {
        // Only interactability changes; the mode flags and sprites stay as they are.
        move.interactable = interact;
        rotate.interactable = interact;
        resize.interactable = interact;
        edgeedit.interactable = interact;
    }
}
