/*
 * Cross-fades one entry of the animators list into a named state, flashes it and spawns an effect
 * on a hit, toggles scene fog, shakes the camera and recolors a text element. Every method that
 * takes an index uses animators[index], so the index must be in range for that list.
 */
using UnityEngine;
using System.Collections.Generic;
using DorvaDex;

public class AnimationEventController : MonoBehaviour
{
    [SerializeField] SynTextMeshPro         typer           = null;

    public GameObject TargetEffect;
    public GameObject cam;
    public List<Animator> animators;

    public void triggetAttack(int index)
    {
	     animators[index].CrossFade("Skill1",0.2f);
    }

    /// <summary>
    /// GenericHit
    /// </summary>
    public void triggerHit(int index)
    {
        // Adds HitFlash to the animator's object only when it is missing, so repeated hits reuse
        // one component. That component tints the renderers and parents a TargetEffect copy under
        // the animator.
        AssetUtils.GetOrAddComponent<HitFlash>(animators[index]).TriggetHitFlash( TargetEffect );
        animators[index].CrossFade("GenericHit", 0.2f);
    }

    public void toggleFog()
	{
        RenderSettings.fog = !RenderSettings.fog;
	}

    /// <summary>
    /// GenericIdle
    /// </summary>
    public void triggerSlowIdle(int index)
    {
        animators[index].CrossFadeInFixedTime("GenericIdle",0);
        // The coroutine sets speed to zero 0.2 seconds later, freezing the idle pose. Nothing in
        // this class sets speed back above zero, so later cross-fades on this animator stay
        // frozen.
        StartCoroutine( StopAnimatorSpeed(index) );
    }

    public System.Collections.IEnumerator StopAnimatorSpeed( int index )
    {
        yield return new WaitForSeconds( 0.2f );
        animators[index].speed = 0;
    }

    public void triggerIdle(int index)
    {
        animators[index].CrossFade("GenericIdle", 0.2f);
    }

    /// <summary>
    /// GenericWalk
    /// </summary>
    public void triggerRun(int index)
    {
        animators[index].CrossFade("GenericWalk", 0.2f);
    }

    public void triggerSkill2(int index)
    {
        animators[index].CrossFade("Skill2", 0.2f);
    }

    public void triggerSkill3(int index)
    {
        animators[index].CrossFade("Skill3", 0.2f);
    }

    public void triggerCelebration(int index)
    {
        animators[index].CrossFade("GenericCelebration", 0.2f);
    }

    public void triggerScreenShake()
    {
        // Shakes the cam object by up to 20 units on each axis over one second.
        iTween.ShakePosition(cam, Vector3.one*20,1);
    }

    public void setTyperActive()
    {
        typer.color = Color.white;
    }

}
