/*
 * Briefly tints the renderers under this object's children with a _HitFlash shader color, then
 * clears it after a delay. Each trigger also parents a copy of the given effect under this object.
 */
using UnityEngine;
using System.Collections.Generic;
using DorvaDex;

public class HitFlash : MonoBehaviour
{
    public void TriggetHitFlash(GameObject targetEffect)
    {
        StartCoroutine(HitFlashEffect(0.2f));
        var effect = GameObject.Instantiate(targetEffect, this.transform);
        effect.transform.Identity();
    }

    System.Collections.IEnumerator HitFlashEffect(float delay = 0.2f)
    {
        var col = new Color(1f,0.9f,0.8f,1);
        // Only renderers under child transforms are tinted, not renderers on this object itself.
        // Reading renderer.material gives each renderer its own material instance.
        foreach (Transform cels in transform)
        {
            foreach (Renderer renderer in cels.GetComponentsInChildren<Renderer>())
            {
                renderer.material.SetColor("_HitFlash", col);
            }
        }
        yield return new WaitForSeconds(delay);
        foreach (Transform cels in transform)
        {
            foreach (Renderer renderer in cels.GetComponentsInChildren<Renderer>())
            {
                // Writes Color.clear after the delay to end the flash.
                renderer.material.SetColor("_HitFlash", Color.clear);
            }
        }
    }
}
