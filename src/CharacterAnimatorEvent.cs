/*
 * Calling Hit runs the assigned onSomethingHappened callback; if no callback is assigned, Hit does
 * nothing.
 */
using UnityEngine;

public class CharacterAnimatorEvent : MonoBehaviour
{
    public CharacterAnimatorEvent.OnSomethingHappened onSomethingHappened;

    public void Hit()
    {
        if (this.onSomethingHappened != null)
        {
            this.onSomethingHappened.Invoke();
        }
    }

    public delegate void OnSomethingHappened();
}
