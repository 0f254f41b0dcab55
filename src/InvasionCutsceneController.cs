/*
 * Taps first finish the typed text, then advance: the intro jumps straight to the hideout, while
 * the death scene fires the "tap" trigger and Update navigates once the animator reaches "end".
 */
using UnityEngine;

public class InvasionCutsceneController : MonoBehaviour
{
    [SerializeField]
    private TextMeshTyper typer;

    private Animator animator;

    /// <summary>
    /// Keeps Update from navigating again on each later frame spent in "end".
    /// </summary>
    private bool transitioned;

    public void OnPressContinue()
    {
        if (typer.IsTextDone())
        {
            Managers.Display.NavigateTo(TScreen.Hideout);
        }
        else
        {
            typer.FinishTyping();
        }
    }

    public void OnDeathSceneContinue()
    {
        if (typer.IsTextDone())
        {
            animator.SetTrigger("tap");
        }
        else
        {
            typer.FinishTyping();
        }
    }

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void Update()
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("end") && !transitioned)
        {
            transitioned = true;
            Managers.Display.NavigateTo(TScreen.Hideout);
        }
    }
}
