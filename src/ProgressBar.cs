using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar that shows value / max as the fill amount of an Image, with an optional "value/max"
/// label. SetValueOverfill animates the bar filling up once per level gained.
/// </summary>
public class ProgressBar : MonoBehaviour
{
	[SerializeField] private Image Fill = null;
	[SerializeField] private TextMeshProUGUI Label = null;
	/// <summary>Seconds the overfill animation takes to fill an empty bar.</summary>
	[SerializeField] private float FillDuration = 0.5f;

	private Action onMaxOut;
	private Coroutine overfill;

	/// <summary>
	/// Shows value / max at once, clamped to [0, 1]; a max of 0 or less shows a full bar. It
	/// stops a running overfill animation.
	/// </summary>
	public void SetValue(float value, float max)
	{
		StopOverfill();
		Show(value, max);
	}

	/// <summary>
	/// Called each time the overfill animation fills the bar.
	/// </summary>
	public void SetMaxOutCallback(Action callback)
	{
		onMaxOut = callback;
	}

	/// <summary>
	/// Animates from cur / curMax: the bar fills up levels times, calling the max-out callback
	/// each time and restarting from empty, then fills to next / nextMax. With levels 0 it just
	/// moves from the first value to the second. When the bar is inactive the callbacks run at
	/// once and the final value is shown.
	/// </summary>
	public void SetValueOverfill(int cur, int curMax, int next, int nextMax, int levels)
	{
		StopOverfill();
		if (!isActiveAndEnabled) {
			for (int i = 0; i < levels; i++) {
				MaxedOut();
			}
			Show(next, nextMax);
			return;
		}
		overfill = StartCoroutine(Overfill(cur, curMax, next, nextMax, levels));
	}

	private IEnumerator Overfill(int cur, int curMax, int next, int nextMax, int levels)
	{
		Show(cur, curMax);
		float from = Fraction(cur, curMax);
		for (int i = 0; i <= levels; i++) {
			float to = i < levels ? 1f : Fraction(next, nextMax);
			float duration = FillDuration * Mathf.Abs(to - from);
			for (float t = 0f; t < duration; t += Time.deltaTime) {
				SetFill(Mathf.Lerp(from, to, t / duration));
				yield return null;
			}
			SetFill(to);
			if (i < levels) {
				MaxedOut();
				from = 0f;
			}
		}
		Show(next, nextMax);
		overfill = null;
	}

	private void StopOverfill()
	{
		if (overfill != null) {
			StopCoroutine(overfill);
			overfill = null;
		}
	}

	private void MaxedOut()
	{
		if (onMaxOut != null) {
			onMaxOut();
		}
	}

	private void Show(float value, float max)
	{
		SetFill(Fraction(value, max));
		if (Label != null) {
			Label.text = string.Format("{0}/{1}", Mathf.RoundToInt(value), Mathf.RoundToInt(max));
		}
	}

	private void SetFill(float amount)
	{
		if (Fill != null) {
			Fill.fillAmount = amount;
		}
	}

	private static float Fraction(float value, float max)
	{
		return max > 0f ? Mathf.Clamp01(value / max) : 1f;
	}
}
