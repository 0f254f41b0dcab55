/*
 * Internal handler with one OnClose method that takes no arguments.
 */
using UnityEngine;

interface IPopupCloseHandler
{
	void OnClose();
}
