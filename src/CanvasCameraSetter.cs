/*
 * Points a canvas at a camera taken from the display manager when play starts, using the UI camera
 * when the flag is set and the active camera otherwise.
 */
using UnityEngine;

public class CanvasCameraSetter : MonoBehaviour
{
    [SerializeField] public Canvas canvas;

    [SerializeField] public bool UseUICamera;

    private void Start()
    {
        var camera = Managers.Display.ActiveCamera;

        canvas.worldCamera = this.UseUICamera ? Managers.Display.UICamera : Managers.Display.ActiveCamera;
    }

    private void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor, so this fills the
        // field from a Canvas on the same GameObject.
        canvas = GetComponent<Canvas>();
    }
}
