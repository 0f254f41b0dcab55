using UnityEngine;

namespace RealtimeBattle
{
	/// <summary>
	/// Anything a realtime unit can attack: another unit or a rift stone.
	/// </summary>
	public interface IEntityTarget
	{
		Transform transform { get; }
		bool IsAlive { get; }
		void TakeDamage(int amount);
		void PlayEffect(EffectDescription effectDescription);
	}
}
