/*
 * Serializable pairing of a string ID with a sprite icon.
 */
using System;
using UnityEngine;

[Serializable()]
public class AttributeDefinition
{
	public string ID = string.Empty;
	public Sprite Icon;
}
