/*
 * An asset type holding a list of colours, created from the Assets menu.
 */
using UnityEngine;

using System.Collections.Generic;


[CreateAssetMenu(fileName = "ColorSwatch.asset", menuName = "Synapse TMPro - Color Swatch", order = 151)]
[System.Serializable]
public class SynColorSwatch : ScriptableObject
{
    public List<Color> colors;
}
