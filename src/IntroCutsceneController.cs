/*
 * Runs a tap-driven intro: each tap raises a counter, fades the narration to black, sometimes
 * advances the animator, swaps in the next line and fades it back to white. Update watches the
 * animator for its "end" state, fires one last trigger and records the intro under the IntroPlayed
 * key. A five-second idle timer, reset on every tap, starts a looping pulse on the "tap to
 * continue" prompt. The next tap stops that pulse through iTween.Stop. All color changes go
 * through iTween value tweens that call UpdateColor or UpdateExtraColor by name on this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IntroCutsceneController : MonoBehaviour
{
    [SerializeField]
    SynTextMeshPro textMesh;
    [SerializeField]
    Animator animator;
    [SerializeField]
    int tapCount = 0;
    [SerializeField]
    Transform leftCameraClouds;
    [SerializeField]
    Transform rightCameraClouds;
    [SerializeField]
    Camera cam;
    [SerializeField]
    SynTextMeshPro tapToContinue;

    /// <summary>
    /// Seconds left before the tap prompt starts pulsing; each tap puts it back to 5.
    /// </summary>
    float continueTimer = 5;
    /// <summary>
    /// Set once the prompt pulse has begun, so Update starts it once per idle stretch rather than
    /// every frame.
    /// </summary>
    bool timeOut = false;

    /// <summary>
    /// Makes the end-state handling in Update run only once.
    /// </summary>
    bool transitioned;

    public void Awake()
    {
        // Viewport x of -0.05 and 1.05 lie just past the left and right edges at mid-height, 4
        // units in front of the camera, so the cloud layers sit just outside the view.
        leftCameraClouds.position = cam.ViewportToWorldPoint(new Vector3(-0.05f, 0.5f, 4));
        rightCameraClouds.position = cam.ViewportToWorldPoint(new Vector3(1.05f, 0.5f, 4));
    }

    public void OnTap()
    {
        StartCoroutine(onTap());
    }

    public IEnumerator onTap()
    {
        continueTimer = 5f;
        timeOut = false;
        // The counter rises before the switch, so the first tap selects case 1 and every tap after
        // the seventh falls to default.
        tapCount++;

        // Stops every iTween on this object, which ends any running prompt pulse, then fades the
        // prompt down.
        FadeExtraTextOut();

        switch (tapCount)
        {
            case 0:
                textMesh.text = "Your memory may be a bit foggy, I’ll explain our current predicament.";
                break;
            case 1:
                FadeTextOut();
                // The wait lets the 0.3-second fade-out finish before the text changes; the cases
                // that also fire the animator wait 0.5 seconds instead.
                yield return new WaitForSeconds(.3f);
                textMesh.text = "Our empire is powered by the Realm Crystal. The crystal holds the worlds of Rifthaven, Gloomweave and Arcos together.";
                FadeTextIn();
                break;
            case 2:
                FadeTextOut();
                animator.SetTrigger("tap");
                yield return new WaitForSeconds(.5f);
                textMesh.text = "Then the Kraken appeared. Attracted by the power of the Realm Crystal, the Kraken and its monsters now drain it of energy.";
                FadeTextIn();
                break;
            case 3:
                FadeTextOut();
                animator.SetTrigger("tap");
                yield return new WaitForSeconds(.5f);
                textMesh.text = "While the Kraken attacks the Realm Crystal, its servants prevent us from fighting back!";
                FadeTextIn();
                break;
            case 4:
                FadeTextOut();
                animator.SetTrigger("tap");
                yield return new WaitForSeconds(.5f);
                textMesh.text = "We need you to help defeat the Kraken and free the Realm Crystal of its evil!";
                FadeTextIn();
                break;
            case 5:
                FadeTextOut();
                animator.SetTrigger("tap");
                yield return new WaitForSeconds(.5f);
                textMesh.text = "You won’t be alone, though.";
                FadeTextIn();
                break;
            case 6:
                FadeTextOut();
                yield return new WaitForSeconds(.3f);
                textMesh.text = "Gather heroes from across the worlds to fight with you!";
                FadeTextIn();
                break;
            // Once the narration has run out, a tap only fades the text and advances the animator.
            default:
                FadeTextOut();
                animator.SetTrigger("tap");
                break;
        }
    }

    void Update()
    {
        // The transitioned flag keeps the extra trigger and the PlayerPrefs write from repeating
        // on later frames while the "end" state holds.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("end") && !transitioned)
        {
            animator.SetTrigger("tap");
            transitioned = true;
            PlayerPrefs.SetInt("IntroPlayed", 1);
        }

        continueTimer -= Time.deltaTime;

        if (continueTimer <= 0f && !timeOut)
        {
            FadeExtraTextIn();
            timeOut = true;
        }
    }

    void UpdateExtraColor(float value)
    {
        // A value of 0 gives black and 1 gives grey, so the tweens move the prompt between the
        // two.
        tapToContinue.color = Color.Lerp(Color.black, Color.grey, value);
    }

    void FadeExtraTextOut()
    {
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject,
            iTween.Hash(
                "from", 1,
                "to", 0,
                "time", 0.3f,
                "onupdate", "UpdateExtraColor",
                "onupdatetarget", this.gameObject
            )
        );
    }

    /// <summary>
    /// Together with FadeExtraTextIn this forms a loop: 0.3 seconds up to grey, then 1 second back
    /// to black, repeating until iTween.Stop ends it.
    /// </summary>
    void FadeBackOut()
    {
        iTween.ValueTo(gameObject,
            iTween.Hash(
                "from", 1,
                "to", 0,
                "time", 1f,
                "onupdate", "UpdateExtraColor",
                "onupdatetarget", this.gameObject,
                "oncomplete", "FadeExtraTextIn",
                "oncompletetarget", this.gameObject
            )
        );
    }

    void FadeExtraTextIn()
    {
        iTween.ValueTo(gameObject,
            iTween.Hash(
                "from", 0,
                "to", 1,
                "time", 0.3f,
                "onupdate", "UpdateExtraColor",
                "onupdatetarget", this.gameObject,
                "oncomplete", "FadeBackOut",
                "oncompletetarget", this.gameObject
            )
        );
    }

    void UpdateColor(float value)
    {
        // The tweens drive this from 0 to 1 for black to white and back.
        textMesh.color = Color.Lerp(Color.black, Color.white, value);
    }

    void FadeTextOut()
    {
        iTween.ValueTo(gameObject,
            iTween.Hash(
                "from", 1,
                "to", 0,
                "time", 0.3f,
                "onupdate", "UpdateColor",
                "onupdatetarget", this.gameObject
            )
        );
    }

    void FadeTextIn()
    {
        iTween.ValueTo(gameObject,
            iTween.Hash(
                "from", 0,
                "to", 1,
                "time", 0.3f,
                "onupdate", "UpdateColor",
                "onupdatetarget", this.gameObject
            )
        );
    }
}
