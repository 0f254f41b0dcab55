/*
 * Receives drag begin, drag and drag end events through the Unity EventSystem handler interfaces
 * and writes a log line for each. Ehhh logs the x and y of a vector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PanCamera : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Transform CameraToPan;

    public void OnBeginDrag(PointerEventData _EventData)
    {
        Debug.Log("OnBeginDrag");
    }

    public void OnDrag(PointerEventData _EventData)
    {
        Debug.Log("OnDrag");
    }

    public void OnEndDrag(PointerEventData _EventData)
    {
        Debug.Log("OnEndDrag");
    }

    public void Ehhh(Vector2 vector2)
    {
        Debug.LogFormat("{0}  x  {1}", vector2.x, vector2.y);
    }
}
