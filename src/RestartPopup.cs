/*
 * Button handler that forces the whole game to restart through Managers.
 */
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

public class RestartPopup : MonoBehaviour
{
	public void	RestartTapped()
	{
		Managers.ForceRestartGame();
	}
}
