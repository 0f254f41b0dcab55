/*
 * Makes a taxi honk after a random wait of 1 to 5.5 seconds and whenever it is tapped, playing a
 * random horn clip only while its renderer is on screen; a tap also fires its "tapped" animation
 * trigger.
 */
using UnityEngine;

public class Taxi : MonoBehaviour
{

    [SerializeField]
    private AudioClip[] honks;
    /// <summary>
    /// Level time at which the next automatic honk is due.
    /// </summary>
    private float canHonk;

    // Use this for initialization
    void Start()
    {
        canHonk = Time.timeSinceLevelLoad + UnityEngine.Random.Range(1f, 5.5f);
    }

    void Update()
    {
        if (canHonk < Time.timeSinceLevelLoad)
        {
            canHonk = Time.timeSinceLevelLoad + UnityEngine.Random.Range(1f, 5.5f);
            Honk();
        }
    }

    void Honk()
    {
        Renderer rend = gameObject.GetComponentInChildren<Renderer>();

        // Honks are skipped while the taxi is off screen or has no clips.
        if (rend && rend.isVisible && honks != null && honks.Length > 0)
        {
            // The int overload of Random.Range excludes its upper bound, so the index stays inside
            // the array.
            Managers.Audio.PlaySound(honks[UnityEngine.Random.Range(0, honks.Length)]);
        }
    }
    public void OnTapped()
    {
        Honk();

        Animator anim = gameObject.GetComponentInChildren<Animator>();
        if (anim)
        {
            anim.SetTrigger("tapped");
        }
    }
}
