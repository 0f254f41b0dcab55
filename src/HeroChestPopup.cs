/*
 * Runs a chest-opening screen: each tap spends one of item 4, draws a random card, and plays a
 * timed reveal of the box, a flash, the hero model and its card details. OnEnable and
 * OnTapBuyAgain both rebuild a fresh box from the template under boxSlot. They do this because the
 * reveal triggers the open animation on whichever Animator sits in that slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DorvaDex.Core;
using System.Collections;

public class HeroChestPopup : MonoBehaviour {
    public static string ResourcePath {
        get {
            return "Hero Chest Popup";
        }
    }

    [SerializeField]
    GameObject artSlot, boxSlot, box, Button, BuyAgainButton;
    [SerializeField]
    CardDetail details;
    [SerializeField]
    Animator detailsAnimator;
    [SerializeField]
    GameObject Flash;

    GameObject activeBox;

    public void OnEnable()
    {
        Button.SetActive(true);
        boxSlot.transform.DestroyChildren(true);
        boxSlot.transform.CreateChild<Transform>(box.transform,true);
    }

    public void Populate(ServiceStoreItemData  storeItem, int heroID = -1)
    {
    }

    public void OnTapBuy()
    {
        Button.SetActive(false);
  
        // Nothing is spent or revealed when the player holds none of item 4.
        if (Managers.Inventory.GetUserItem(4).Quantity > 0)
        {
            Managers.Inventory.RemoveUserItem(4, 1);
            Card card = Managers.Card.GetCard(Managers.Store.GetRandomCardID());
            StartCoroutine(LoadArt(card));
        }
    }

    public void OnTapBuyAgain()
    {
        artSlot.transform.DestroyChildren(true);
        boxSlot.transform.DestroyChildren(true);
        boxSlot.transform.CreateChild<Transform>(box.transform, true);
        BuyAgainButton.SetActive(false);

        if (detailsAnimator)
            detailsAnimator.SetTrigger("Disabled");
        if (Managers.Inventory.GetUserItem(4).Quantity > 0)
        {
            Managers.Inventory.RemoveUserItem(4, 1);
            Card card = Managers.Card.GetCard(Managers.Store.GetRandomCardID());
            StartCoroutine(LoadArt(card, false, .5f));
        }
    }

    /// <summary>
    /// With no delay, the model and details appear at 1.5 seconds, the flash finishes growing at
    /// 1.8 and the buy-again button returns at 2.5; the repeat path adds half a second to each.
    /// </summary>
    IEnumerator LoadArt(Card card, bool flipped = false, float delay = 0f)
    {
        yield return new WaitForSeconds(delay);

        boxSlot.GetComponentInChildren<Animator>().SetTrigger("open");
        Managers.Audio.PlaySound(Card.GetRarityOpenSFX(card.Rarity));
        // iTween calls flashComplete on this object by name when the scaling ends, so renaming
        // that method stops the flash from being reset to zero scale.
        iTween.ScaleTo(Flash, iTween.Hash("scale", new Vector3(100, 100, 100), "time", .6f, "delay", 1.2f, "oncomplete", "flashComplete", "oncompletetarget", gameObject, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(1.5f);

        if (artSlot != null) { Managers.Card.LoadHeroModel(artSlot, card.UnitID, (art) => {
            art.Rotate(Vector3.up, (flipped ? -45 : -135));
        }); }

        if (details)
            details.Populate(new ServiceCardData (card.UnitID,1,0,0,0,0));

        if (detailsAnimator)
            detailsAnimator.SetTrigger("Normal");

        yield return new WaitForSeconds(1);
        BuyAgainButton.SetActive(true);
    }

    void flashComplete()
    {
        Flash.transform.localScale = Vector3.zero;
    }

}
