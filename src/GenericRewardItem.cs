/*
 * Shows one reward as an icon plus a count, making its object visible when populated; Refresh
 * rewrites only the count.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class GenericRewardItem : MonoBehaviour
{
    [SerializeField]
    Image icon;

    [SerializeField]
    TextMeshProUGUI text;

    public void Populate(Sprite s, long f, ServiceItemDefinition itemDef, float deathTimer)
    {
        icon.sprite = s;
        // "N0" adds group separators and no decimals, so 1234567 reads as 1,234,567 under an
        // English culture.
        text.text = f.ToString("N0");
        gameObject.SetActive(true);
    }

    public void Refresh(long f)
    {
        text.text = f.ToString("N0");
    }

    IEnumerator DestroySelf(float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy(gameObject);
    }
}
