/*
 * Forwards a parameterless AnimationEvent call to the listeners configured in eventToBeTriggered.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationEventHelper : MonoBehaviour
{
    public UnityEvent eventToBeTriggered;

    public void AnimationEvent()
    {
        eventToBeTriggered.Invoke();
    }
}
