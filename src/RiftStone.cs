/*
 * A damageable target standing for one side's stone in a realtime battle. Initialize sets its
 * side, health and controller; TakeDamage lowers health, shows the amount as floating text and, at
 * zero or below, reports a loss for the player's stone or a win otherwise.
 */
using RealtimeBattle;
using UnityEngine;
using UnityEngine.UI;

public class RiftStone : MonoBehaviour, IEntityTarget
{
    private RealtimePlayerController playerController;

    public bool IsPlayerStone { get; private set; }
    public int Health { get; private set; }
    public int StartingHealth { get; private set; }

    /// <summary>
    /// Must run before TakeDamage, which uses the stored controller.
    /// </summary>
    public void Initialize(bool isPlayer, int health, RealtimePlayerController controller)
    {
        IsPlayerStone = isPlayer;
        Health = StartingHealth = health;
        playerController = controller;
    }

    public bool IsAlive
    {
        get { return Health > 0; }
    }

    public void TakeDamage(int amount)
    {
        Health -= amount;
        playerController.Controller.SpawnStatusEffectText(amount, transform, null, string.Empty);
        // No guard stops repeats, so every hit taken at or below zero health sets the outcome
        // again.
        if (!IsAlive)
        {
            if (IsPlayerStone)
            {
                playerController.Controller.SetOutcomeStatus(CombatTrackingData.CombatStatus.LostHealth);
            }
            else
            {
                playerController.Controller.SetOutcomeStatus(CombatTrackingData.CombatStatus.Won);
            }
        }
    }

    public void PlayEffect(EffectDescription effectDescription) { }

    Transform IEntityTarget.transform
    {
        get { return transform; }
    }
}
