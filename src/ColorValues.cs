/// <summary>
/// Indexes colour channels: 0–3 for RGBA, then hue, saturation and value as 4–6.
/// </summary>
public enum ColorValues
{
	R = 0,
	G = 1,
	B = 2,
	A = 3,
	Hue = 4,
	Saturation = 5,
	Value = 6
}
