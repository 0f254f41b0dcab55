/*
 * Creates one copy of the notification template as a child of this object when it starts.
 */
using UnityEngine;
using DG.Tweening;

public class HeroUpgradeNotification : MonoBehaviour {

    [SerializeField]
    private GameObject notificationTemplate;

    private GameObject notificationObject;

    // Use this for initialization
    void Start ()
    {
        if(notificationObject == null)
        {
            notificationObject = Instantiate(notificationTemplate);
            // Passing false keeps the template's local position, rotation and scale under the new
            // parent.
            notificationObject.transform.SetParent(transform, false);
        }
	}

}
