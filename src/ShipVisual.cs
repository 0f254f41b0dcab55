/*
 * Holds the cannon transforms where each side's ship effects are attached.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipVisual : MonoBehaviour
{
    public List<Transform> EnemyCannons;
    public List<Transform> PlayerCannons;
}
