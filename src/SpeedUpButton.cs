/*
 * Switches a button icon between a paid and a free sprite every frame by comparing a stored end
 * time with the current game time.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedUpButton : MonoBehaviour
{
	[SerializeField]
	private Image Icon;

	[SerializeField]
	private Sprite Cost;

	[SerializeField]
	private Sprite Free;

	private long _endTime;

	private bool _canBeSpeedUp;

	public void SetSpeedUpEndTime(long endTime, bool canBeSpeedUp)
	{
		this._endTime = endTime;
		this._canBeSpeedUp = canBeSpeedUp;
	}

	private void Update()
	{
		// When a speed-up is allowed, Managers.Task.FreeTime is taken off the end time first. With
		// an end of 1000, a FreeTime of 300 and a game time of 800, 700 is not after 800, so the
		// free sprite shows.
		this.Icon.sprite = (((this._endTime - ((!this._canBeSpeedUp) ? 0L : Managers.Task.FreeTime)) > DorvaDex.AbstractManagers.GameTime.seconds) ? this.Cost : this.Free);
	}

	private void Reset()
	{
		this.Icon = base.GetComponent<Image>();
	}
}
