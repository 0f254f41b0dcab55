/*
 * Shows one card affinity as a list entry. Populate casts the data to ServiceAffinityData, loads
 * the icon sprite asynchronously, resets the highlight and sets the label. SetIsMatched later
 * turns the highlight on or off.
 */
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AffinityElement : MonoBehaviour, IDataElement
{
    [SerializeField]
    private Image Icon = null;

    [SerializeField]
    private Animator HighlightAnimator = null;

    [SerializeField]
    private SynTextMeshPro Label = null;

    public void Populate(DataObject data)
    {
        ServiceAffinityData affinity = data as ServiceAffinityData;

        if (Icon)
        {
            AssetUtils.Load(affinity.Icon, (Sprite sprite) =>
            {
                Icon.sprite = sprite;
            });

            Icon.color = Color.white;
        }

        if (HighlightAnimator && HighlightAnimator.gameObject.activeInHierarchy)
        {
            // Every entry starts unhighlighted, so a match shows only once SetIsMatched sets it.
            HighlightAnimator.SetBool("special_highlight", false);
        }

        Label?.SetText(affinity.Name);
    }

    public void SetIsMatched(bool isMatched)
    {
        HighlightAnimator?.SetBool("special_highlight", isMatched);
    }

    GameObject IDataElement.gameObject => gameObject;
}
