using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a realtime player's mana as a fill and a whole number.
/// </summary>
public class ManaBar : MonoBehaviour {
	[SerializeField] private Image Fill = null;
	[SerializeField] private TextMeshProUGUI Label = null;

	private int maxMana = 1;

	public float Mana { get; private set; }

	public void Setup(int max) {
		maxMana = Mathf.Max(1, max);
		SetMana(maxMana);
	}

	public void SetMana(float mana) {
		Mana = Mathf.Clamp(mana, 0f, maxMana);
		if (Fill) { Fill.fillAmount = Mana / maxMana; }
		if (Label) { Label.text = Mathf.FloorToInt(Mana).ToString(); }
	}
}
