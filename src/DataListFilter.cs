/*
 * Holds a private copy of service cards, sorts it by the filter chosen in a dropdown, and hands
 * the result to a DataList for display. Pressing the sort button re-sorts by the current filter
 * and flips that filter's direction for the next press. Picking a different option resets every
 * direction and sorts once. Populate and OnEnable use a default order instead: cards that have a
 * hero-assignment task come first, then the rest by mastery. Every sort ends by moving unusable
 * cards to the end.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System.Collections.ObjectModel;

public class DataListFilter : MonoBehaviour
{
    [SerializeField]
    private DataList list;

    [SerializeField]
    private GameObject dropdownArea;

    [SerializeField]
    private SynTextMeshPro dropdownHeaderLabel;

    [SerializeField]
    private Image sortingOrderButtonImage;

    /// <summary>
    /// OnEnable reads element 0 as the starting option, so this list must not be empty.
    /// </summary>
    [SerializeField]
    private List<DropdownListItem> dropdownList;


    /// <summary>
    /// The option now shown as selected; its selection marker is turned off when another option is
    /// picked.
    /// </summary>
    private DropdownListItem prevOption;
    private FilterOption currentFilter;

    [Serializable]
    public struct DropdownListItem
    {
        public string name;
        public Button button;
        public FilterOption filterType;
        public GameObject selection;
        public SynTextMeshPro label;
    }

    public enum FilterOption
    {
        MASTERY, ALPHABETICAL, POWER, RARITY, XP
    }

    /// <summary>
    /// The working copy that gets sorted. SortByDefault may replace it with a new list, so keep no
    /// other reference to it.
    /// </summary>
    private List<ServiceCardData> sortingList = new List<ServiceCardData>();

    /// <summary>
    /// Each value multiplies a CompareTo result: -1 reverses it, giving descending order, and 1
    /// keeps ascending. Masteries 3, 1, 2 with -1 sort to 3, 2, 1. A sort method flips its sign
    /// after sorting, so the next press goes the other way.
    /// </summary>
    private int isMasteryAscending = -1;
    private int isAlphabeticalAscending = 1;
    private int isPowerLevelAscending = -1;
    private int isRarityAscending = -1;
    private int isXPLevelAscending = -1;

    private bool defaultArrowRotated = false;

    private void OnEnable()
    {
        //Add listern to all buttons
        foreach(DropdownListItem option in dropdownList)
        {
            // The lambda captures the loop's own option, so each button reports its own entry.
            option.button.onClick.AddListener(delegate {
                OnDropdownOptionPressed(option);
            });
        }


        // Element 0 is the default selection, and its filter type becomes the current filter.
        prevOption = dropdownList[0];
        dropdownHeaderLabel.text = prevOption.name;
        prevOption.selection.SetActive(true);

        currentFilter = prevOption.filterType;
        dropdownArea.SetActive(false);

        // SortByDefault rotates the order arrow only on its first run, so later calls leave the
        // arrow in step with the sort direction toggles.
        SortByDefault();
    }

    private void OnDisable()
    {
        //Remove all listener to all buttons
        foreach (DropdownListItem option in dropdownList)
        {
            // Listeners are removed here so the next OnEnable does not add a second delegate to
            // each button.
            option.button.onClick.RemoveAllListeners();
        }
    }

    #region UnityCom Handles
    public void OnDropdownButtonPressed()
    {
        dropdownArea.SetActive(!dropdownArea.activeSelf);
    }

    public void OnSortButtonPressed()
    {
        //Checks the filter option to know which sort method to use
        switch (currentFilter)
        {
            case FilterOption.MASTERY:
                SortByMasteryLevel();
                break;
            case FilterOption.ALPHABETICAL:
                SortByAlphabetical();
                break;
            case FilterOption.POWER:
                SortByPowerLevel();
                break;
            case FilterOption.RARITY:
                SortByRarity();
                break;
            case FilterOption.XP:
                SortByXPLevel();
                break;
            default:
                break;
        }
        // The arrow turns half a turn on every sort, including the one a new dropdown choice
        // triggers.
        sortingOrderButtonImage.transform.Rotate(0.0f, 0.0f, 180.0f);
    }
    #endregion

    #region DropDown Options and Behaviours
    void OnDropdownOptionPressed(DropdownListItem option)
    {
        dropdownArea.SetActive(false);

        // Choosing the option already selected only closes the dropdown, with no reset or re-sort.
        if (option.filterType == prevOption.filterType)
        {
            return;
        }

        prevOption.selection.SetActive(false);
        option.selection.SetActive(true);
        dropdownHeaderLabel.text = option.name;

        currentFilter = option.filterType;
        prevOption = option;

        // Directions are reset before sorting, so a new filter always starts with its initial
        // direction: A to Z for names, and -1 for the others.
        ResetAscendingToggles();
        OnSortButtonPressed();
    }
    #endregion

    #region Sorting handler(s)
    public void Populate(ReadOnlyCollection<ServiceCardData> list)
    {
        // Copies the items instead of keeping the caller's collection, because sorting reorders
        // the list in place.
        if (!sortingList.IsNullOrEmpty())
        {
            sortingList.Clear();
        }

        foreach (var item in list)
        {
            sortingList.Add(item);
        }

        SortByDefault();
    }

    private void SortByDefault()
    {
        List<int> taskIDs = new List<int>();

        foreach (var serviceCard in sortingList)
        {
            // Only cards with a hero-assignment task add an ID here. Each task's TaskID2 is then
            // matched against card UnitIDs below.
            var taskData = Managers.Task.GetTask(ServiceTaskData.TaskType.HeroAssignment, id2: serviceCard.UnitID);
            if(taskData != null)
            {
                taskIDs.Add(taskData.TaskID2);
            }
        }

        List<ServiceCardData> heroAssignInService = new List<ServiceCardData>();

        if (!taskIDs.IsNullOrEmpty())
        {
            foreach (var unitId in taskIDs)
            {
                // Matched cards are pulled out in the order their tasks were found, which is the
                // order they had before sorting.
                int foundIndex = sortingList.FindIndex((card) => { return card.UnitID == unitId; });
                heroAssignInService.Add(sortingList[foundIndex]);

                sortingList.RemoveAt(foundIndex);
                sortingList.TrimExcess();
            }
        }

        // Sorts by mastery with the current mastery sign but does not flip it, so the first
        // sort-button press uses the same direction.
        sortingList.Sort(delegate (ServiceCardData a, ServiceCardData b)
        {
            return (isMasteryAscending * a.Mastery.CompareTo(b.Mastery));
        });

        // Puts the assigned cards in front of the sorted rest, then swaps in that combined list.
        if (!heroAssignInService.IsNullOrEmpty())
        {
            heroAssignInService.AddRange(sortingList);
            sortingList = heroAssignInService;
        }

        MoveLockedtoEnd();

        list.Populate(sortingList.AsReadOnly());
        if (!defaultArrowRotated)
        {
            sortingOrderButtonImage.transform.Rotate(0.0f, 0.0f, 180.0f);
            defaultArrowRotated = true;
        }
    }

    private void MoveLockedtoEnd()
    {
        // FindAll and RemoveAll keep relative order, so unusable cards end up last in their sorted
        // order, whatever the direction.
        List<ServiceCardData> locked = sortingList.FindAll((c) => { return !c.IsUsable; });
        sortingList.RemoveAll((c) => { return !c.IsUsable; });

        if (!locked.IsNullOrEmpty())
        {
            sortingList.AddRange(locked);
        }
    }

    private void SortByMasteryLevel()
    {
        sortingList.Sort(delegate (ServiceCardData a, ServiceCardData b)
        {
            return (isMasteryAscending * a.Mastery.CompareTo(b.Mastery));
        });

        MoveLockedtoEnd();

        // The sign flips only after sorting, so this press used the old direction.
        isMasteryAscending *= -1;
        list.Populate(sortingList.AsReadOnly());
    }

    private void SortByAlphabetical()
    {
        sortingList.Sort(delegate (ServiceCardData a, ServiceCardData b)
        {
            // Names compare with string.CompareTo, which depends on the current culture.
            return (isAlphabeticalAscending * a.Definition.Name.CompareTo(b.Definition.Name));
        });

        MoveLockedtoEnd();

        isAlphabeticalAscending *= -1;
        list.Populate(sortingList.AsReadOnly());
    }

    private void SortByPowerLevel()
    {
        sortingList.Sort(delegate (ServiceCardData a, ServiceCardData b)
        {
            // Orders by the value GetValueWithCardMods returns for 100 on each card.
            return (isPowerLevelAscending * a.GetValueWithCardMods(100).CompareTo(b.GetValueWithCardMods(100)));
        });

        MoveLockedtoEnd();

        isPowerLevelAscending *= -1;
        list.Populate(sortingList.AsReadOnly());
    }

    private void SortByRarity()
    {
        sortingList.Sort(delegate (ServiceCardData a, ServiceCardData b)
        {
            // Rarity is ordered by each card's Rank.
            return (isRarityAscending * a.Rank.CompareTo(b.Rank));
        });

        MoveLockedtoEnd();

        isRarityAscending *= -1;
        list.Populate(sortingList.AsReadOnly());
    }


    private void SortByXPLevel()
    {
        sortingList.Sort(delegate (ServiceCardData a, ServiceCardData b)
        {
            return (isXPLevelAscending * a.XP.CompareTo(b.XP));
        });

        MoveLockedtoEnd();

        isXPLevelAscending *= -1;
        list.Populate(sortingList.AsReadOnly());
    }

    /// <summary>
    /// Restores the same starting values the fields are declared with.
    /// </summary>
    private void ResetAscendingToggles()
    {
        isMasteryAscending = -1;
        isAlphabeticalAscending = 1;
        isPowerLevelAscending = -1;
        isRarityAscending = -1;
        isXPLevelAscending = -1;
    }
    #endregion
}
