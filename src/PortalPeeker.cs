/*
 * Moves a RectTransform vertically as a scroll value passes 1: the excess over 1, divided by
 * overscroll and clamped to 0–1, is shaped by the curve and scaled by maxY.
 */
using UnityEngine;
using UnityEngine.UI;

public class PortalPeeker : MonoBehaviour
{
    [SerializeField]
    private RectTransform trans;
    [SerializeField]
    private AnimationCurve curve;
    [SerializeField]
    private float overscroll = 0.2f;
    [SerializeField]
    private float maxY = -150f;

    public void ScrollRectChange(Vector2 rect)
    {
        // Example: y = 1.1 with overscroll 0.2 gives 0.5, and any y at or below 1 gives 0.
        float percentThrough = Mathf.Clamp01((rect.y - 1f) / overscroll);
        float curveEvac = curve.Evaluate(percentThrough);
        float targetY = curveEvac * maxY;
        Vector3 pos = trans.anchoredPosition3D;
        pos.y = targetY;
        trans.anchoredPosition3D = pos;
    }
}
