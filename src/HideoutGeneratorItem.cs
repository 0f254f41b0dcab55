/*
 * Shows one generator's stored amount with its item icon and plays a claim effect. Populate stores
 * the item and loads its sprite asynchronously, and Refresh updates the count and hides the
 * display when the count is zero or less. ClaimReward hides the display and punches the matching
 * HUD counter through HideoutController. Half a second later it hides the burst and restores the
 * child's scale.
 */
using System.Collections;
using DorvaDex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HideoutGeneratorItem : MonoBehaviour
{

    [SerializeField]
    Image icon;
    [SerializeField]
    TextMeshProUGUI text;
    [SerializeField]
    Animator tabAnimator;
    [SerializeField]
    Animator baseAnimator;
    [SerializeField]
    GameObject root;
    [SerializeField]
    GameObject claimEffectBurst;

    ServiceItemDefinition item;
    Vector3 startScale;

    public void Populate(long f, ServiceItemDefinition itemDef)
    {
        item = itemDef;
        if(itemDef.icon != null)
        {
            // The sprite arrives in the callback, possibly after Refresh has already shown the
            // count.
            AssetUtils.Load<Sprite>(itemDef.icon, (prefab) =>
            {
                if (prefab != null)
                {
                    icon.sprite = prefab;
                }
            });
        }
        Refresh(f);
        tabAnimator.SetTrigger("in");
    }

    public void OnEnable()
    {
        // The burst starts hidden and is hidden again on disable, because disabling stops
        // HideEffect before it can hide the burst.
        claimEffectBurst.SetActive(false);
    }

    public void OnDisable()
    {
        claimEffectBurst.SetActive(false);
    }

    public void Refresh(long f)
    {
        // N0 groups thousands and shows no decimals: 12345 becomes "12,345" in English cultures.
        text.text = f.ToString("N0");
        if(root)
            root.SetActive(f > 0);
    }

    public void ClaimReward(Transform t)
    {
        if (!isActiveAndEnabled)
            return;

        // The first child's scale is captured here so that ResetScaling can restore it when the
        // effect ends.
        startScale = root.transform.GetChild(0).localScale;
        claimEffectBurst.SetActive(true);

        if (HideoutController.HasInstance)
            HideoutController.Instance.ClaimGenerator(item);
        root.SetActive(false);
        StartCoroutine(HideEffect());

    }
    IEnumerator HideEffect()
    {
        // The two waits add up to 0.5 seconds before cleanup.
        yield return new WaitForSeconds(0.3f);

        yield return new WaitForSeconds(0.2f);
        claimEffectBurst.SetActive(false);
        ResetScaling();
    }

    void ResetScaling()
    {
        root.transform.GetChild(0).localScale = startScale;
    }
}
