/*
 * Each frame, copies the inspector values into the listed materials: cloak goes to _Cloak, and
 * opacity goes to refraction intensity and, times four, to gloss.
 */
using UnityEngine;

public class CloakingAnimationHelper : MonoBehaviour {

    [SerializeField]
    private GameObject ghostHull;

    [SerializeField]
    private bool ghostHullOn;

    [SerializeField]
    private Material[] mats;

    [SerializeField]
    private Material matRefraction;

    [SerializeField]
    private float cloak;

    [SerializeField]
    private float opacity;

    void Update() {
        // This only hides the hull; turning the flag back on does not reactivate it.
        if (!ghostHullOn) {
            ghostHull.SetActive(false);
        }

        foreach(var mat in mats) {
            mat.SetFloat("_Cloak", cloak);
        }

        matRefraction.SetFloat("_RefractionIntensity", opacity);
        matRefraction.SetFloat("_Gloss", opacity* 4);
    }

}
