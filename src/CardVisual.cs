/*
 * Base class for card displays. It holds the card data and an optional stat handler, and declares
 * the refresh, flip and rotation members that CardSprite and CardUI implement. Load stores the
 * data, then refreshes; the animation hooks do nothing by default.
 */
using UnityEngine;
public abstract class CardVisual : MonoBehaviour
{
	protected IHandleCardStatDisplay handler;
	protected ServiceCardData _cardData;
	public ServiceCardData CardData
	{
		get { return _cardData; }
		protected set { _cardData = value; }
	}
	public virtual void Load(ServiceCardData cardData, bool JumpUp = true)
	{
		this._cardData = cardData;
		this.Refresh(true);
	}
	public virtual void Load(Card card)
	{
		this.Refresh(true);
	}
	public abstract void Refresh(bool Jump = true);

	public abstract void RefreshStatsDisplay();

	public abstract void FlipArt(bool value);
	public abstract bool IsFlipped { get; }
	public abstract void SetRotation(float rotation);

	public virtual void SetDisplayHandler(IHandleCardStatDisplay handler)
	{
		this.handler = handler;
	}

	public virtual void DelaySetAnimation(string aniName, float delay) {}
	public virtual void SetAnimationTrigger(string aniName) { }
	public virtual void SetAnimation(string aniName) { }
}
