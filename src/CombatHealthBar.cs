/*
 * Drives one unit's health bar. Each health change tweens the main fill to the new fraction with
 * iTween. Every tween step (UpdateBars) sets the fill and the number label, and starts a coroutine
 * that moves the chip fill to the same value half a second later. A change also fades the bar in
 * through ShowBar. A drop to zero or below chains HideBar to fade the bar out, and the chip
 * coroutine destroys the whole object 0.2 s after the chip reaches zero. Status icons and
 * affinities are handed to optional DataList and AffinityList children.
 */
using System.Collections;
using System.Collections.Generic;
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using TMPro;

public class CombatHealthBar : MonoBehaviour
{
    public Image fill;
    [SerializeField] private Image chipFill;
    [SerializeField] private Image bg;
    [SerializeField] private Image commanderIcon;

    [SerializeField] private Sprite playerFill;
    [SerializeField] private Sprite enemyFill;

    [SerializeField] private Sprite playerCommanderSprite;
    [SerializeField] private Sprite enemyCommanderSprite;
    [SerializeField] private DataList StatusList;
    [SerializeField] private AffinityList Affinities;
    [SerializeField] private TextMeshProUGUI healthLabel;
    
    /// <summary>
    /// Only the int overload of RefreshHealthBars sets this. The float overload leaves the last
    /// value in place, and the label still multiplies by it (0 if it was never set).
    /// </summary>
    private int maxHealth;
    /// <summary>
    /// SetIsCommander stores this; nothing else in this class reads it.
    /// </summary>
    private bool isCommander = false;
    
    private void Start()
    {
        // Empties the status list at start, so no icons show until SetStatuses is called.
        ClearStatus();
    }

    public void SetPlayerColor(bool isPlayer)
    {
        fill.sprite = isPlayer ? playerFill : enemyFill;
        if (commanderIcon != null)
        {
            commanderIcon.sprite = isPlayer ? playerCommanderSprite : enemyCommanderSprite;
        }
    }

    /// <summary>
    /// The target is a fraction of maxHealth. For example, 12 of 40 gives 0.3, tweened from the
    /// fill's current amount over 0.5 s.
    /// </summary>
    public void RefreshHealthBars(int health, int maxHealth)
    {
        this.maxHealth = maxHealth;
        float percent = (float)health / (float)maxHealth;
        
        float currentPercent = fill.fillAmount;
        // Returning here keeps a call with unchanged health from fading the bar in again or
        // starting a new tween.
        if (Mathf.Approximately(currentPercent, percent))
            return;
        
        ShowBar();

        // iTween calls UpdateBars by name on this object every frame with the interpolated value,
        // so that method must stay public and keep its name.
        Hashtable ht = iTween.Hash("from", currentPercent, 
            "to", percent,
            "time", 0.5f, 
            "easetype", iTween.EaseType.linear,
            "onupdate", "UpdateBars",
            "onupdatetarget", gameObject
            );

        // Only a drain to zero or below gets HideBar as its completion callback.
        if (percent <= 0)
        {
            ht.Add("oncomplete", "HideBar");
            ht.Add("oncompletetarget", gameObject);
        }
        iTween.ValueTo(gameObject, ht);
    }

    public void SetIsCommander(bool isCommander)
    {
        this.isCommander = isCommander;
        if (commanderIcon != null)
        {
            commanderIcon.gameObject.SetActive(this.isCommander);
        }
        
        if (isCommander)
        {
            ShowBar();
        }
    }
    
    /// <summary>
    /// Same flow as the int overload, but it takes the fraction directly and does not touch
    /// maxHealth.
    /// </summary>
    public void RefreshHealthBars(float percent)
    {
        float currentPercent = fill.fillAmount;
        if (Mathf.Approximately(currentPercent, percent))
            return;
        
        ShowBar();

        Hashtable ht = iTween.Hash("from", currentPercent, 
            "to", percent,
            "time", 0.5f, 
            "easetype", iTween.EaseType.linear,
            "onupdate", "UpdateBars",
            "onupdatetarget", gameObject
            );

        if (percent <= 0)
        {
            ht.Add("oncomplete", "HideBar");
            ht.Add("oncompletetarget", gameObject);
        }
        iTween.ValueTo(gameObject, ht);
    }
    

    public void UpdateBars(float p)
    {
        fill.fillAmount = p;
        // A new coroutine starts on every tween step and each waits 0.5 s, so the chip trails the
        // main fill by about half a second.
        StartCoroutine(RefreshChip(p));
        
        if (healthLabel != null)
        {
            // For example, p = 0.333 with maxHealth 30 gives 9.99, which rounds to 10; a negative
            // p shows 0.
            healthLabel.text = Mathf.Max(0, Mathf.RoundToInt(p * maxHealth)).ToString();
        }
    }

    /// <summary>
    /// Runs as the completion callback after a drain to zero. It waits 0.5 s, then fades alpha from
    /// 1 to 0 over 0.5 s through UpdateBarOpacity.
    /// </summary>
    public IEnumerator HideBar()
    {
        yield return new WaitForSeconds(0.5f);
        
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 1,
            "to", 0,
            "time", 0.5f,
            "easetype", iTween.EaseType.linear,
            "onupdate", "UpdateBarOpacity",
            "onupdatetarget", this.gameObject
        ));
    }

    /// <summary>
    /// Starts the fade from alpha 0 on every call, whatever the current opacity.
    /// </summary>
    public void ShowBar()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0,
            "to", 1,
            "time", 0.5f,
            "easetype", iTween.EaseType.linear,
            "onupdate", "UpdateBarOpacity",
            "onupdatetarget", gameObject
        ));
    }
    

    public void UpdateBarOpacity(float percent)
    {
        // All three images take their colour from fill.color with the given alpha. The label is
        // switched off once alpha is 0.01 or lower.
        fill.color = fill.color.WithAlpha(percent);
        chipFill.color = fill.color.WithAlpha(percent);
        bg.color = fill.color.WithAlpha(percent);
        if (healthLabel != null)
        {
            healthLabel.gameObject.SetActive(percent > 0.01f);
        }
    }

    private IEnumerator RefreshChip(float percent)
    {
        // This delay is what makes the chip lag behind the main fill.
        yield return new WaitForSeconds(0.5f);

        chipFill.fillAmount = percent;

        //Remove
        if (percent <= 0)
        {
            // After another 0.2 s, destroying the GameObject removes the bar along with its
            // running coroutines.
            yield return new WaitForSeconds(0.2f);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Accepts any DataObject subtype and passes it straight to the list; nothing happens when no
    /// list is assigned.
    /// </summary>
    public void SetStatuses<T>(List<T> statuses) where T : DataObject
    {
        if (StatusList)
        {
            StatusList.Populate(statuses);
        }
    }
    
    public void ClearStatus()
    {
        if (StatusList)
        {
            StatusList.Populate(new List<DataObject>());
        }
        
    }
    
    /// <summary>
    /// Forwards to the AffinityList only when one is assigned.
    /// </summary>
    public void SetAffinities(CombatFieldSlot slot, ServiceCardData cardData)
    {
        if (Affinities)
        {
            Affinities.SetAffinities(slot, cardData);
        }
    }
}
