/*
 * Sets the animator's "isShown" flag to match whether this component is enabled, when an animator
 * is assigned.
 */
using UnityEngine;

public class FauxFadeCloth : MonoBehaviour
{
    public Animator FadeClothAnimator;

    private void OnEnable()
    {
        if (FadeClothAnimator)
        {
            FadeClothAnimator.SetBool("isShown", true);
        }
    }

    private void OnDisable()
    {
        if (FadeClothAnimator)
        {
            FadeClothAnimator.SetBool("isShown", false);
        }
    }
}
