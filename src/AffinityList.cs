/*
 * Fills a DataList with a card's affinities. Two overloads also highlight the affinities that
 * match either a combat field slot or another card. Each overload looks up the affinity data from
 * the card definition's IDs, builds a match flag per affinity, populates the list, then flags
 * element i from affinity i. The list must therefore create its elements in the same order as the
 * affinities it is given.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// a simple list to show and match card affinities
/// </summary>
public class AffinityList : MonoBehaviour
{
    [SerializeField]
    private DataList list = null;

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor, so the list is wired
    /// to a DataList on the same object.
    /// </summary>
    private void Reset()
    {
        list = gameObject.GetComponent<DataList>();
    }

    public void SetAffinities(ServiceCardData cardData)
    {
        var affinities = Managers.Card.GetAffinities(cardData.Definition.AffinityIDs);
        if (list)
        {
            list.Populate(affinities);
        }
    }

    public void SetAffinities(CombatFieldSlot slot, ServiceCardData cardData)
    {
        var affinities = Managers.Card.GetAffinities(cardData.Definition.AffinityIDs);
        var affinityMatch = new System.Collections.Generic.Dictionary<ServiceAffinityData, bool>();
        foreach (var affinity in affinities)
        {
            affinityMatch[affinity] = CombatUtils.HasAffinityMatch(slot, affinity.AffinityID);
        }
        
        if (list)
        {
            list.Populate(affinities);
            
            for(int i = 0; i < affinities.Count; i++)
            {
                (list.Elements[i] as AffinityElement).SetIsMatched(affinityMatch[affinities[i]]);
            }
        }
    }

    public void SetAffinities(ServiceCardData toMatch, ServiceCardData cardData)
    {
        var affinities = Managers.Card.GetAffinities(cardData.Definition.AffinityIDs);
        var affinityMatch = new System.Collections.Generic.Dictionary<ServiceAffinityData, bool>();
        foreach (var affinity in affinities)
        {
            // A match means the other card's definition lists the same affinity ID. For example,
            // if this card has affinities 5 and 7 and toMatch has 2 and 5, only 5 is highlighted.
            affinityMatch[affinity] =  toMatch.Definition.AffinityIDs.Contains(affinity.AffinityID);
        }
        
        if (list)
        {
            list.Populate(affinities);
            
            for(int i = 0; i < affinities.Count; i++)
            {
                (list.Elements[i] as AffinityElement).SetIsMatched(affinityMatch[affinities[i]]);
            }
        }
    }

    public void Clear()
    {
        if (list)
        {
            list.Clear();
        }
    }

}
