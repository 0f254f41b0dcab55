/*
 * Spins a model under artslot around its vertical axis while the pointer is dragged. A follow
 * point trails the pointer and each frame moves toward it. Taps play alternating skill animations.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class HeroInteractiveViewer : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
     , IPointerClickHandler
{
    [SerializeField]
    private Transform artslot;

    [SerializeField]
    private float LazyFollowSpeed = 10.0f;

    [SerializeField]
    private float RotateSpeed = 4.0f;

    [SerializeField]
    private bool isRotatingCamera;

    [SerializeField]
    private bool dizzyAnimation;



    private Vector2 lazyFollow;
    private Vector2 lastPosition;
    private Animator animator;

    private int tapCount;

    public void OnBeginDrag(PointerEventData eventData)
    {
        lastPosition = eventData.position;
        lazyFollow = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        lastPosition = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        
    }

    public void Update()
    {
        // The horizontal gap between pointer and follow point is scaled to thousandths of the
        // screen width, with the sign flipped unless isRotatingCamera is set. A 384 px gap on a
        // 1920-wide screen gives 200.
        float value = (lastPosition.x - lazyFollow.x) / Screen.currentResolution.width * 1000 * (isRotatingCamera ? 1 : -1);
        // Past 150 either way the dizzy crossfade is requested, on every frame the gap stays that
        // large.
        if (value > 150.0f || value < -150.0f)
        {
            // dizzy anim
            if (dizzyAnimation)
            {
                if (!animator)
                {
                    animator = artslot.GetComponentInChildren<Animator>();
                }

                animator.CrossFade("GenericDizzy", 0.2f);
            }
        }

        artslot.Rotate(Vector3.up, RotateSpeed * value * Time.deltaTime);
        // The follow point moves faster when the gap is large, so the spin slows as it catches up.
        lazyFollow = Vector3.MoveTowards(lazyFollow, lastPosition, Mathf.Abs(LazyFollowSpeed * value * Time.deltaTime));
    }

    public void OnPointerClick(PointerEventData data)
    {
        // click anim
        if (!animator)
        {
            animator = artslot.GetComponentInChildren<Animator>();
        }

        if (animator)
        {
            // do not interrupt the skill1 or skill2
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("GenericIdle"))
            {
                // tapCount 0 plays "Skill1" and 1 plays "Skill2", then they alternate. Taps count
                // only while the idle state is playing.
                animator.CrossFade("Skill" + (tapCount % 2 + 1).ToString(), 0.0f);
                ++tapCount;
            }
        }
    }
}
