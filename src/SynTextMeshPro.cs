using TMPro;

/// <summary>
/// TextMeshPro label that can show localized text: setting LocalizationKey shows the key's
/// translation (an unknown key, or text that is already localized, shows as it is).
/// </summary>
public class SynTextMeshPro : TextMeshProUGUI
{
	private string localizationKey;

	public string LocalizationKey
	{
		get { return localizationKey; }
		set {
			localizationKey = value;
			text = string.IsNullOrEmpty(value) ? string.Empty : DorvaDex.AbstractManagers.Localization.Lookup(value);
		}
	}
}
