using UnityEngine.UI;

/// <summary>
/// Slider with whole-number (long) accessors over the float value and range.
/// </summary>
public class SynSlider : Slider
{
	public long Value
	{
		get { return (long)System.Math.Round(value); }
		set { this.value = value; }
	}

	public long MinValue
	{
		get { return (long)System.Math.Round(minValue); }
		set { minValue = value; }
	}

	public long MaxValue
	{
		get { return (long)System.Math.Round(maxValue); }
		set { maxValue = value; }
	}
}
