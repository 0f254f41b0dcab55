/*
 * Draws one research node of the research grid: its name, its description, the first bonus of the
 * current and next level, its level progress, its icon and its lock state. Populate reads the
 * user's progress from the research manager each time it runs, and clears the labels when given
 * anything other than a research definition. The research popup reads ResearchDefinition to match
 * its selection and calls SetHightlight to mark it.
 */
using UnityEngine;
using UnityEngine.UI;
using DorvaDex.Data;
using DorvaDex.AbstractManagers;

public class ResearchableElement : MonoBehaviour, IDataElement {
    [SerializeField] private SynTextMeshPro TitleLabel = null;
    [SerializeField] private SynTextMeshPro DescriptionLabel = null;
    [SerializeField] private SynTextMeshPro ProgressLabel = null;
    [SerializeField] private SynTextMeshPro CurrStatLabel = null;
    [SerializeField] private SynTextMeshPro NextStatLabel = null;
    [SerializeField] private Image ProgressBar = null;
    [SerializeField] private Image Icon = null;
    [SerializeField] private GameObject StatsGroup = null;
    [SerializeField] private GameObject StatsArrow = null;
    [SerializeField] private GameObject LockGroup = null;
    [SerializeField] private GameObject Selection = null;

    public ServiceResearchableDefinition ResearchDefinition { get; private set; }
    public ServiceUserResearchableData UserResearchData { get; private set; }

    public void Populate(DataObject data) {
        ResearchDefinition = data as ServiceResearchableDefinition;

        // Clearing leaves LockGroup, StatsArrow and the Selection highlight as they were.
        if (ResearchDefinition == null) {
            if (TitleLabel != null) TitleLabel.SetText(string.Empty);
            if (DescriptionLabel != null) DescriptionLabel.SetText(string.Empty);
            if (ProgressLabel != null) ProgressLabel.SetText(string.Empty);
            if (ProgressBar != null) ProgressBar.fillAmount = 0f;
            if (Icon != null) Icon.enabled = false;
            if (StatsGroup != null) StatsGroup.SetActive(false);
            return;
        }

        UserResearchData = Managers.Research.GetUserResearch(ResearchDefinition.ResearchID);
        // Without a user record, the research counts as level 0.
        int currLevel = (UserResearchData != null) ? UserResearchData.Level : 0;

        // Levels are keyed by level number; a missing entry leaves that stat label blank.
        var currLevelData = ResearchDefinition.Levels.ContainsKey(currLevel) ? ResearchDefinition.Levels[currLevel] : null;
        var nextLevelData = ResearchDefinition.Levels.ContainsKey(currLevel + 1) ? ResearchDefinition.Levels[currLevel + 1] : null;

        if (TitleLabel != null) TitleLabel.LocalizationKey = ResearchDefinition.Name;
        if (DescriptionLabel != null) DescriptionLabel.LocalizationKey = ResearchDefinition.Desc;

        var bonus = (currLevelData == null || AssetUtils.IsNullOrEmpty(currLevelData.Bonuses)) ? null : currLevelData.Bonuses[0];
        // Only the first bonus is shown; 0.1 shows as "+10%", -0.25 as "-25%" and zero as "0%".
        if (CurrStatLabel != null) CurrStatLabel.text = bonus != null ? bonus.Value.ToString("+#%;-#%;0%") : string.Empty;

        bonus = (nextLevelData == null || AssetUtils.IsNullOrEmpty(nextLevelData.Bonuses)) ? null : nextLevelData.Bonuses[0];
        if (NextStatLabel != null) NextStatLabel.text = bonus != null ? bonus.Value.ToString("+#%;-#%;0%") : string.Empty;
        // The arrow shows only when the next level has a bonus.
        if (StatsArrow != null) StatsArrow.SetActive(bonus != null);
        // Always true here, since a null definition returned above.
        if (StatsGroup != null) StatsGroup.SetActive(ResearchDefinition != null);

        if (ProgressLabel != null) ProgressLabel.SetText(Localization.FormatLookup(LocalizationKeys.FMT_val_OF_cap, currLevel, ResearchDefinition.MaxLevel));
        // For example, level 3 of MaxLevel 5 fills the bar to 0.6.
        if (ProgressBar) ProgressBar.fillAmount = currLevel / (float)ResearchDefinition.MaxLevel;

        // The Image is enabled and given its sprite only inside the load callback; with no icon
        // asset, it keeps its previous state.
        if (Icon != null && ResearchDefinition.Icon != null) {
            AssetUtils.Load<Sprite>(ResearchDefinition.Icon, sprite => {
                Icon.enabled = true;
                Icon.sprite = sprite;
            });
        }

        // The lock reflects only the requirements of level 1: it shows when any required research
        // has no user record or a level below the required one. For example, needing research 7 at
        // level 2 while the user has it at level 1 locks the node.
        if (LockGroup != null) {
            bool locked = false;
            var startingData = ResearchDefinition.Levels.ContainsKey(1) ? ResearchDefinition.Levels[1] : null;
            var researchRequirements = startingData?.Cost?.ResearchReqs;
            if (researchRequirements != null) {
                foreach (var researchReq in startingData.Cost.ResearchReqs) {
                    var researchData = Managers.Research.GetUserResearch(researchReq.ResearchID);
                    locked |= (researchData == null || researchReq.RequiredLevel > researchData.Level);
                }
            }

            LockGroup.SetActive(locked);
        }
    }

    public void SetHightlight(bool isHightlighted) {
        if (Selection != null) Selection.SetActive(isHightlighted);
    }

    GameObject IDataElement.gameObject { get { return gameObject; } }
}
