/*
 * Shows one reward by enabling the template that matches the reward's runtime type and populating
 * it. Populate starts a coroutine that waits one frame before doing this, so the display changes
 * on the next frame rather than during the call. Items are checked first, then hero shards or
 * random units, then chests. Data of any other type leaves all three templates as they were.
 */
using System.Collections;
using DorvaDex.Data;
using UnityEngine;

public class RewardElement : MonoBehaviour, IDataElement
{

    [SerializeField]
    private ItemInvElement ItemTemplate;
    [SerializeField]
    private CardShardReward HeroTemplate;
    [SerializeField]
    private Safe SafeTemplate;

    [SerializeField]
    private DataObject RewardData;
    [SerializeField]
    private bool PlaySoundOnPopulate;

    public void Populate(DataObject data)
    {
        StartCoroutine(PopulateReward(data));
    }

    IEnumerator PopulateReward(DataObject data)
    {
        yield return null;

        // Each `as` cast yields null on a type mismatch, and the branches below are chained, so
        // only the first matching branch runs.
        ServiceUserItemData itemData = data as ServiceUserItemData;
        ServiceUnitShardData heroData = data as ServiceUnitShardData;
        ServiceUserChestData chestData = data as ServiceUserChestData;
        ServiceRandomUnitData randomUnitData = data as ServiceRandomUnitData;

        if (itemData != null)
        {
            SafeTemplate.gameObject.SetActive(false);
            HeroTemplate.gameObject.SetActive(false);
            ItemTemplate.gameObject.SetActive(true);

            ItemTemplate.Populate(data);

            if (PlaySoundOnPopulate)
                Managers.Audio.PlaySound(AudioKeys.REWARD_GENERAL);
        }
        else if (heroData != null || randomUnitData != null)
        {
            SafeTemplate.gameObject.SetActive(false);
            ItemTemplate.gameObject.SetActive(false);
            HeroTemplate.gameObject.SetActive(true);

            // Uses the shard data when that cast succeeded and falls back to the random-unit data
            // otherwise.
            DataObject rewardData = heroData;
            if (rewardData == null)
                rewardData = randomUnitData;
            HeroTemplate.Populate(rewardData);

            if (PlaySoundOnPopulate)
                Managers.Audio.PlaySound(AudioKeys.REWARD_GENERAL);
        }
        else if (chestData != null)
        {
            ItemTemplate.gameObject.SetActive(false);
            HeroTemplate.gameObject.SetActive(false);
            SafeTemplate.gameObject.SetActive(true);

            // Set before Populate so that call already sees it switched off.
            SafeTemplate.ShowProgress = false;
            SafeTemplate.Populate(data);

            if (PlaySoundOnPopulate)
                Managers.Audio.PlaySound(AudioKeys.REWARD_GENERAL);
        }
    }

    GameObject IDataElement.gameObject
    {
        get { return this.gameObject; }
    }
}
