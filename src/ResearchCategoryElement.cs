/*
 * Shows one research category in the category list and swaps its toggle icon to mark the selected
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
using DorvaDex.Data;

public class ResearchCategoryElement : MonoBehaviour, IDataElement {
    [SerializeField] private SynTextMeshPro TitleLabel = null;
    [SerializeField] private Image ToggleIcon = null;
    [SerializeField] private Sprite ActiveSprite = null;
    [SerializeField] private Sprite InactiveSprite = null;

    /// <summary>
    /// Kept so the research popup can compare this element with its selected category.
    /// </summary>
    public string Category { get; private set; }

    public void Populate(DataObject data) {
        var dataWrapper = data as ServiceWrapperData<string>;
        Category = dataWrapper.Value;
        if (TitleLabel != null) TitleLabel.SetText(dataWrapper.Value);
    }

    /// <summary>
    /// The popup calls this with true only for the selected category.
    /// </summary>
    public void Toggle(bool isActive) {
        ToggleIcon.sprite = isActive ? ActiveSprite : InactiveSprite;
    }

    GameObject IDataElement.gameObject { get { return gameObject; } }
}
