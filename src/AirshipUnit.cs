/*
 * Drives one ship in the vehicle battle. Populate stores the ship's definition and side and takes
 * the shared controller from the vehicle manager, then starts the model load under root. For each
 * turn the controller starts DoAction, which spawns actor, projectile and target effects, plays
 * animations, flashes the defending ship, and reports the charge loss through
 * controller.TakeDamage and floating damage text. Effects attach to the opposing ship's
 * targetPoint through the controller's PlayerShip or EnemyShip, so both ships must exist before
 * any action runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AirshipUnit : MonoBehaviour {

    /// <summary>
    /// Parent of the loaded model; LoadModel treats its first child as the model, and the animator
    /// lookups and spin go through it.
    /// </summary>
    [SerializeField]
    private Transform root;

    [SerializeField]
    private Transform targetPoint;

    private ServiceVehicleDefinition VehicleData;
    private ServiceUserVehicleData UserData;

    private VehicleCombatController controller;

    private bool IsPlayer;

    /// <summary>
    /// These hold only the most recent spawn; each effect is removed by its own VehicleCombatEffect
    /// timer, so overlapping actions just overwrite them.
    /// </summary>
    private GameObject projectileVFX;
    private GameObject targetVFX;
    private GameObject actorVFX;

    private bool IsBattleOver = false;

    private ShipVisual ShipSlots;

    private Animator animator;

    /// <summary>
    /// IsPlayer is set before LoadModel because the load callback reads it for the model's rotation
    /// and enemy colors.
    /// </summary>
    public void Populate(ServiceVehicleDefinition data, bool isPlayer) {
        VehicleData = data;
        controller = Managers.Vehicle.controller;
        IsPlayer = isPlayer;
        LoadModel(VehicleData.Prefab);
        ShipSlots = root.GetComponentInChildren<ShipVisual>();
    }

    public IEnumerator DoAction(Transform target, EquipmentArtAsset equipment, ServiceVehicleBattleData turnData) {
        // The pause is checked only before the action starts; once effects spawn, the sequence
        // runs to its end.
        while(controller.isPaused) {
            yield return null;
        }

        if (equipment.ActorVFX) {
            actorVFX = Instantiate(equipment.ActorVFX);
            // Attaches to a random cannon from this side's ShipSlots list; an empty list makes the
            // index throw.
            actorVFX.transform.SetParent(IsPlayer ? ShipSlots.PlayerCannons[UnityEngine.Random.Range(0, ShipSlots.PlayerCannons.Count)] : ShipSlots.EnemyCannons[UnityEngine.Random.Range(0, ShipSlots.EnemyCannons.Count)]);
            actorVFX.transform.Identity();
            VehicleCombatEffect actorCombatEffect = actorVFX.GetOrAddComponent<VehicleCombatEffect>();
            StartCoroutine(actorCombatEffect.EndEffect(1.3f));
        }

        if (equipment.ProjectileVFX) {
            animator = root.GetComponentInChildren<Animator>();
            if (animator) {
                animator.CrossFade("attack", 0.1f);
            }
            projectileVFX = Instantiate(equipment.ProjectileVFX);
            projectileVFX.transform.SetParent(IsPlayer ? controller.EnemyShip.targetPoint : controller.PlayerShip.targetPoint);
            projectileVFX.transform.Identity();
            VehicleCombatEffect combatEffect = projectileVFX.GetOrAddComponent<VehicleCombatEffect>();
            StartCoroutine(combatEffect.EndEffect(1f));
            AirshipProjectile projectile = projectileVFX.GetOrAddComponent<AirshipProjectile>();
            // The cannon is drawn again independently, so the projectile may start from a
            // different cannon than the actor effect.
            projectile.Populate(IsPlayer ? ShipSlots.PlayerCannons[UnityEngine.Random.Range(0, ShipSlots.PlayerCannons.Count)] : ShipSlots.EnemyCannons[UnityEngine.Random.Range(0, ShipSlots.EnemyCannons.Count)]);
        }

        if (!equipment.DontWait) {
            yield return new WaitForSeconds(1f);
        }

        if (equipment.TargetVFX) {
            targetVFX = Instantiate(equipment.TargetVFX);
            targetVFX.transform.SetParent(IsPlayer ? controller.EnemyShip.targetPoint : controller.PlayerShip.targetPoint);
            targetVFX.transform.Identity();
            VehicleCombatEffect targetCombatEffect = targetVFX.GetOrAddComponent<VehicleCombatEffect>();
            StartCoroutine(targetCombatEffect.EndEffect(2f));
        }

        if(equipment.spin) {
            // iTween's RotateBy amount is in full turns, so (0,1,0) spins the defending ship's
            // root once about Y in one second.
            iTween.RotateBy(IsPlayer ? controller.EnemyShip.root.gameObject : controller.PlayerShip.root.gameObject, iTween.Hash(
               "amount", new Vector3(0, 1f, 0),
               "time", 1f
            ));
        }

        animator = target.GetComponentInChildren<Animator>();
        if (animator) {
            animator.CrossFade("hit", 0.1f);
        }

        AirshipUnit unit = target.GetComponentInChildren<AirshipUnit>();
        StartCoroutine(unit.HitFlash());

        // TakeDamage takes the attacker's side, so true lowers the enemy's charge and false the
        // player's; the text appears over the defending ship.
        controller.TakeDamage(IsPlayer, turnData.ChargeLost);
        FloatingCombatText combatText = controller.SpawnEffectText(IsPlayer ? controller.EnemyShip.root : controller.PlayerShip.root, IsPlayer);
        combatText.Initialize(turnData.Damage, null, false, string.Empty);

    }

    public IEnumerator HitFlash(float delay = 0.2f) {
        Color col = new Color(1, 0.1f,  0.1f, 1);
        // Children flash one after another, each for delay seconds, so three children at the
        // default 0.2 take 0.6 seconds. Reading renderer.materials gives each renderer its own
        // material instances, so only this ship is tinted.
        foreach(Transform child in transform) {
            foreach (var renderer in child.GetComponentsInChildren<Renderer>()) {
                foreach (var material in renderer.materials) {
                    material.SetColor("_HitFlash", col);
                }
            }
            yield return new WaitForSeconds(delay);
            foreach (var renderer in child.GetComponentsInChildren<Renderer>()) {
                foreach (var material in renderer.materials) {
                    material.SetColor("_HitFlash", Color.clear);
                }
            }
        }
    }

    public void LoadModel(ServiceAssetPrefabData PrefabData) {
        StartCoroutine(AssetUtils.LoadAsync<GameObject>(PrefabData, delegate (GameObject prefab) {
            if(prefab != null) {
                AssetUtils.CreateChild<Transform>(root, prefab.transform, true);
                // The model is taken as root's first child, then yawed +90 for the player and -90
                // for the enemy.
                Transform model = root.GetChild(0);
                model.localEulerAngles = IsPlayer ? new Vector3(0,90,0) : new Vector3(0, -90, 0);
                if (!IsPlayer) {
                    foreach (var renderer in model.GetComponentsInChildren<Renderer>()) {
                        foreach (var material in renderer.materials) {
                            RefreshMat(material, "_MaskColor1", Managers.Vehicle.EnemyColor1);
                            RefreshMat(material, "_MaskColor2", Managers.Vehicle.EnemyColor2);
                        }
                    }
                }
            }
        }));
    }

    private static void RefreshMat(Material mat, string name, Color color) {
        if (mat == null) {
            return;
        }
        mat.SetColor(name, color);
    }

    public void OnLoss() {
        IsBattleOver = true;
        iTween.Stop(gameObject);
        // Sinks to y = -25 and 25 units back along z over 15 seconds, so (3, 10, 40) becomes (3,
        // -25, 15); existing tweens on this object are stopped first.
        iTween.MoveTo(gameObject, new Vector3(transform.position.x, -25, transform.position.z-25), 15f);
        Animator anim = root.GetComponentInChildren<Animator>();
        if (anim) {
            anim.CrossFade("defeat", 0.2f);
        }
    }
}
