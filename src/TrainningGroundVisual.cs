/*
 * Shows the hero in training. On enable, and on every UPDATED_DATA_TASKS message, it asks the task
 * manager which hero is training and loads that hero's model into the art slot when it changes.
 * With no hero assigned it clears the slot. Any animator found in the slot then gets its "train"
 * flag set.
 */
using DorvaDex;
using UnityEngine;

public class TrainningGroundVisual : MonoBehaviour
{
    [SerializeField]
    private GameObject artslot;
    /// <summary>
    /// ID of the model in the slot; 0 means none, and an unchanged ID skips the reload.
    /// </summary>
    private int heroID = 0;

    private void OnEnable()
    {
        Messenger.AddListener("UPDATED_DATA_TASKS", CheckTraining);
        CheckTraining();
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("UPDATED_DATA_TASKS", CheckTraining);
    }

    private void CheckTraining()
    {
        if (Managers.Task.IsHeroAssigned())
        {
            int id = Managers.Task.GetHeroIDTraining();
            if (id != heroID)
            {
                heroID = id;
                LoadArt(heroID);
            }
        }
        else
        {
            heroID = 0;
            AssetUtils.DestroyChildren(artslot.transform, true);
        }

        Animator anim = artslot.GetComponentInChildren<Animator>();
        if (anim)
            anim.SetBool("train", true);
    }

    void LoadArt(int cardID)
    {
        if (artslot != null)
        {
            Managers.Card.LoadHeroModel(artslot, cardID, art =>
            {
                var scale = art.localScale;
                art.localScale = scale;
            });
        }
    }
}
