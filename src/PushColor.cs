/*
 * Sets an IMGUI color when constructed and writes the saved color back on Dispose, so a using
 * block limits the change to its scope.
 */
using System;
using UnityEngine;

public class PushColor : IDisposable
{
	/// <summary>
	/// Selects which GUI color property the constructor overrides and Dispose writes back.
	/// </summary>
	public enum ColorTarget
	{
		Content,
		Background,
		All,
	}

	private Color 	_oldColor;
	private ColorTarget _colorTarget;

	public PushColor(Color inColor, ColorTarget inTarget = ColorTarget.All)
	{
		_colorTarget = inTarget;

		switch (inTarget)
		{
		case ColorTarget.Background:
			_oldColor = GUI.backgroundColor;
			GUI.backgroundColor = inColor;
			break;
		case ColorTarget.Content:
			_oldColor = GUI.color;
			GUI.contentColor = inColor;
			break;
		case ColorTarget.All:
			_oldColor = GUI.color;
			GUI.color = inColor;
			break;
		}
	}

	public void Dispose()
	{
		switch (_colorTarget)
		{
		case ColorTarget.Background:
			GUI.backgroundColor = _oldColor;
			break;
		case ColorTarget.Content:
			GUI.contentColor = _oldColor;
			break;
		case ColorTarget.All:
			GUI.color = _oldColor;
			break;
		}
	}
}
