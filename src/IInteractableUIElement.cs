/*
 * Internal UI element exposing its GameObject, a path string, an interaction check and an interact
 * action.
 */
using UnityEngine;

internal interface IInteractableUIElement
{
	GameObject UIObject{get;}
	string Path{get;}
	bool CanInteract();
	void Interact();
}
