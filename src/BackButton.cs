/*
 * Sends the display back to the hideout screen, passing no data.
 */
using UnityEngine;

public  class BackButton : MonoBehaviour
{
	public void ReturnToMainScreen()
	{
        Managers.Display.NavigateTo(TScreen.Hideout, null);
    }
}
