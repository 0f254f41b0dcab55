/*
 * Places a tap-to-confirm icon on the canvas over a world-space target and runs a stored callback
 * when tapped, showing a move or attack sprite.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ActionCommitButton : MonoBehaviour
{
    [SerializeField]
    private Image Icon = null;
    [SerializeField]
    private Sprite MoveCommitSprite = null;
    [SerializeField]
    private Sprite AttackCommitSprite = null;
    [SerializeField]
    private float PunchScale = 0.5f;
    [SerializeField]
    private float PunchTime = 0.5f;
    [SerializeField]
    private Camera Camera = null;
    [SerializeField]
    private Canvas Canvas = null;

    private Transform focusPoint = null;
    private Action callback = null;

    private void Update()
    {
        // Hide clears focusPoint, so the button stops tracking the target once hidden.
        if (focusPoint != null)
        {
            transform.position = Canvas.WorldToCanvasPosition(focusPoint.position, Camera);
        }
    }

    public void Show(bool isMove, Transform focusPoint, Action callback)
    {
        this.callback = callback;
        Icon.sprite = isMove ? MoveCommitSprite : AttackCommitSprite;
        this.focusPoint = focusPoint;

        gameObject.SetActive(true);
        iTween.PunchScale(Icon.gameObject, Vector3.one * PunchScale, PunchTime);
        // Positions the button over the target right away rather than waiting for the next frame's
        // Update.
        Update();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        focusPoint = null;
    }

    public void OnTap()
    {
        // The callback stays set after Hide, so a later tap still runs the last one given to Show.
        if (callback != null)
        {
            callback();
        }
    }
}
