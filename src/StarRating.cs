/*
 * Shows a row of star images cloned from a hidden template, with the first currentStars showing
 * the active sprite. Reset must run first, since it creates the clones that SetStars, Increment
 * and Decrement index into.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StarRating : MonoBehaviour
{
	[Header("Art")]
	[SerializeField]
	private Sprite StarActive;

	[SerializeField]
	private Sprite StarInactive;

	[Header("References")]
	[SerializeField]
	private Image starTemplate;

	[Header("Properties")]
	[SerializeField]
	private int currentStars;

	[SerializeField]
	[Range(0f, 1f)]
	private int minStars = 1;

	private List<Image> starObjects;

	private int maxStars;

	public void Reset(int max)
	{
		this.maxStars = max;
		this.EnsureStarsAreCreated();
		this.SetStars(this.minStars);
	}

	/// <summary>
	/// Existing clones are reused and hidden beyond the new maximum, and clones are only added when
	/// the list is short. The template is shown only while being copied, so the clones start active
	/// and the template itself stays hidden.
	/// </summary>
	private void EnsureStarsAreCreated()
	{
		if (this.starObjects == null)
		{
			this.starObjects = new List<Image>();
		}
		this.starTemplate.gameObject.SetActive(true);
		int i;
		for (i = 0; i < this.starObjects.Count; i++)
		{
			this.starObjects[i].gameObject.SetActive(i < this.maxStars);
		}
		while (i < this.maxStars)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.starTemplate.gameObject);
			// Passing false keeps the clone's local layout values, so it sits beside the template
			// under the same parent.
			gameObject.transform.SetParent(this.starTemplate.transform.parent, false);
			this.starObjects.Add(gameObject.GetComponent<Image>());
			i++;
		}
		this.starTemplate.gameObject.SetActive(false);
	}

	public int GetStars()
	{
		return this.currentStars;
	}

	public void Increment()
	{
		this.SetStars(this.currentStars + 1);
	}

	public void Decrement()
	{
		this.SetStars(this.currentStars - 1);
	}

	public void SetStars(int stars)
	{
		if (stars < this.minStars)
		{
			this.currentStars = this.minStars;
			return;
		}
		if (stars > this.maxStars)
		{
			this.currentStars = this.maxStars;
			return;
		}
		// Stars before the count get the active sprite and the rest up to maxStars get the
		// inactive one, so 3 of 5 gives three active and two inactive.
		for (int i = 0; i < stars; i++)
		{
			this.starObjects[i].sprite = this.StarActive;
		}
		for (int j = stars; j < this.maxStars; j++)
		{
			this.starObjects[j].sprite = this.StarInactive;
		}
		this.currentStars = stars;
	}
}
