/*
 * Moves a background piece with its Rigidbody and wraps it forward when it drifts far to the left.
 */
using UnityEngine;

public class ScrollingBackground3D : MonoBehaviour
{
    private BoxCollider groundCollider;
    private float groundHorizontalLength;

    private Rigidbody rb;
    public float speed;

    private void Awake()
    {
        groundCollider = GetComponent<BoxCollider>();
        groundHorizontalLength = groundCollider.size.x;
    }

    void OnEnable()
    {
        rb = GetComponent<Rigidbody>();
        // speed is read only here, so a new speed applies only after the component is re-enabled.
        rb.velocity = new Vector2(speed, 0);
    }

    void Update()
    {
        // With a collider 20 wide, it wraps once x drops below -200 and reappears at x = 40.
        if (transform.localPosition.x < -groundHorizontalLength*10)
        {
            RepositionBackground();
        }
    }

    private void RepositionBackground()
    {
        float groundHorizontalOffset = groundHorizontalLength * 2f;
        transform.localPosition = new Vector3(groundHorizontalOffset, transform.localPosition.y, transform.localPosition.z);
    }
}
