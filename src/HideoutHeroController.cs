/*
 * Animates hideout heroes, either wandering between two points or posing at a training spot. In
 * WANDER mode, Start collects the heroes' animators and StartWander sends every hero toward the
 * other wander point with iTween. Each arrival calls OnWanderComplete, which waits for the last
 * hero before idling and starting the next leg. Train works apart from this: it parents a hero
 * under trainingPoint and forces its training animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HideoutHeroController : MonoBehaviour {

	enum HeroState
    {
        WANDER,
        TRAIN
    }

	private int targetInt;
	private int wanderArrivals;
	[SerializeField]
	private HeroState heroState;
	/// <summary>
	/// This attribute applies to heros, the field after the blank line.
	/// </summary>
	[SerializeField]

	List<GameObject> heros = new List<GameObject> ();
	/// <summary>
	/// Filled only in WANDER mode, with one entry per hero.
	/// </summary>
	List<Animator> animators = new List<Animator>();
	

	[SerializeField]
	List<Transform> wanderPoints = new List<Transform> ();

	public Transform trainingPoint;
	public Animator trainingProp;
	public Animator animator;

	public bool heroLoaded = false;
	
	void Start () {
		// TRAIN mode does nothing here and relies on Train being called.
		switch (heroState) {
			case HeroState.WANDER:
				foreach (GameObject v in heros) {
					animators.Add (v.GetComponent<Animator> ());
				}
				StartWander ();
				break;
			case HeroState.TRAIN:
				break;
		}
	}

	 public void TrainingAction(bool b){
                    
		// trainingProp is already an Animator, so GetComponent reads the Animator on that same
		// object.
		trainingProp.GetComponent<Animator> ().SetBool ("train", b);
	}

	IEnumerator PlayTheTrainingAnimation(){
        // Play is retried every 0.5 seconds until layer 0 reports the train state or the animator
        // is gone.
        while( animator != null && !animator.GetCurrentAnimatorStateInfo (0).IsName("train")){
            animator.Play ("train");
            yield return new WaitForSeconds(0.5f);
        }
    }


	public void Train(GameObject h){
		heroLoaded = true;
		h.transform.SetParent( trainingPoint);
        h.transform.Identity();
		// Puts the hero on layer 8.
		AssetUtils.SetLayer (h, 8, true);
		animator = h.GetComponent<Animator> ();
		StartCoroutine(PlayTheTrainingAnimation());
		animator.SetBool ("train", true);
	}

	public void UnloadHero()
	{
		AssetUtils.DestroyChildren (trainingPoint);

	}

	public void StartWander()
    {
        // The target index toggles 0, 1, 0, so only the first two wanderPoints are ever used.
        targetInt = targetInt == 0 ? targetInt + 1 : targetInt - 1;

        foreach(Animator a in animators)
        {
            a.SetTrigger ("run");
        }

        foreach(GameObject h in heros)
        {
            Vector3 pos = wanderPoints[targetInt].localPosition;
            // Each hero faces +90 or -90 degrees of yaw, depending on whether the target lies to
            // its right or left in local x.
            if (pos.x > h.transform.localPosition.x)
            {
                h.transform.eulerAngles = new Vector3(0, 90, 0);
            }
            else
            {
                h.transform.eulerAngles = new Vector3(0, -90, 0);
            }
            // Each hero moves linearly in local space for 3 seconds, then its tween calls
            // OnWanderComplete on this object.
            iTween.MoveTo(h, iTween.Hash(
                                  "position", pos,
                                  "time", 3f,
                                  "easetype", iTween.EaseType.linear,
                                  "oncomplete", "OnWanderComplete",
                                  "islocal", true,
                                  "oncompletetarget", this.gameObject));
        }
    }

    /// <summary>
    /// iTween runs this as a coroutine: once every hero has arrived, idle for 3 to 5 seconds, then wander again.
    /// </summary>
    public System.Collections.IEnumerator OnWanderComplete()
    {
        wanderArrivals++;
        if (wanderArrivals < heros.Count)
        {
            yield break;
        }
        // The counter is reset before the idle wait so the next leg counts its arrivals from zero.
        wanderArrivals = 0;
        foreach (Animator a in animators)
        {
            a.SetTrigger("idle");
        }
        yield return new WaitForSeconds(Random.Range(3f, 5f));
        StartWander();
    }
}
