/*
 * Plays the visuals for one tactics combat action, then applies its status to the targets.
 * Populate starts loading the acting unit's skill visuals. PlayEffect waits for that load, plays
 * the actor effect, then each target's effects in order, and finally calls ApplyStatus on every
 * target. Waits between steps end early when the actor's animation event fires or a projectile
 * effect finishes, since both set animationTriggered. With skipAnimation, nothing is loaded or
 * shown and statuses are applied at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TacticsCombatVisualEffect : MonoBehaviour {

    private TacticsCombatAction action;
    private SkillEffect effectData;
    /// <summary>
    /// Set once the skill load finishes, or at once when skipping; PlayEffect polls it each frame.
    /// </summary>
    private bool loaded;

    /// <summary>
    /// This is never cleared during playback, so once it is set every later wait in the sequence
    /// ends at once.
    /// </summary>
    private bool animationTriggered;
    private bool skipAnimation;

    public void Populate(TacticsCombatAction action, bool skipAnimation = false) {
        this.action = action;
        loaded = false;
        animationTriggered = false;
        this.skipAnimation = skipAnimation;
        // Populate must run before PlayEffect, which otherwise waits on loaded forever.
        StartCoroutine(LoadEffect());
    }

    private IEnumerator LoadEffect() {
        if (skipAnimation) {
            loaded = true;
            yield break;
        }
        yield return StartCoroutine(Managers.Card.LoadCardSkillRoutine(action.ActingEntity.CardData.UnitID, action.SkillEffect.StatusIndex, delegate (SkillEffect effect) {
            effectData = effect;
        }));
        // loaded is set even if the callback supplied no effect; the play methods then skip their
        // visuals.
        loaded = true;
        yield return null;
    }

    public IEnumerator PlayEffect() {
        if (skipAnimation) {
            HandleSkillEffect();
            yield break;
        }
        // Await completion
        while (!loaded) {
            yield return null;
        }
        CharacterAnimatorEvent aniEvent = action.ActingEntity != null && action.ActingEntity._visual != null ? action.ActingEntity._visual.GetComponentInChildren<CharacterAnimatorEvent>() : null;
        if (aniEvent) {
            // The actor's animator event sets animationTriggered, which ends the waits below
            // early.
            aniEvent.onSomethingHappened += OnAnimationTrigger;
        }
        yield return StartCoroutine(PlayActorEffect());
        foreach (var target in action.Targets) {
            yield return StartCoroutine(PlayTargetEffect(target));
        }
        // Statuses are applied only after all the visuals have played.
        HandleSkillEffect();
        yield return null;
    }

    private IEnumerator PlayActorEffect() {
        if (effectData) {
            if (effectData.actorEffect != null) {
                var ed = new TacticsEffectData {
                    actor = action.ActingEntity,
                    target = null,
                    effect = effectData.actorEffect,
                };
                yield return StartCoroutine(PlayEffect(action.ActingEntity._visual.gameObject, effectData.actorEffect, ed));
            }
            if (!string.IsNullOrEmpty(effectData.AnimationName)) {
                action.ActingEntity._visual.SetAnimation(effectData.AnimationName);
            }
            // Waits up to one real-time second for the trigger; realtimeSinceStartup ignores
            // Time.timeScale.
            float delayPoint = Time.realtimeSinceStartup + 1f;
            while (!animationTriggered && Time.realtimeSinceStartup < delayPoint) {
                yield return null;
            }
        }
        yield return null;
    }

    private IEnumerator PlayTargetEffect(TacticsCombatEntity target) {
        if (effectData == null || effectData.targetEffects == null) {
            yield break;
        }
        CombatStatus skillEffect = action.SkillEffect;
        foreach (SkillEffect.EffectVisual targetVFX in effectData.targetEffects) {
            // Only visuals whose StatusIndex matches the action's status are spawned, and they are
            // not awaited, so they overlap the wait below.
            if (targetVFX.StatusIndex == skillEffect.StatusIndex) {
                var ed = new TacticsEffectData {
                    actor = action.ActingEntity,
                    target = target,
                    effect = targetVFX.effect,
                };
                StartCoroutine(PlayEffect(target._visual.gameObject, targetVFX.effect, ed));
            }
            // The wait runs for every entry, matching or not, so three entries with no trigger
            // hold each target for up to six seconds.
            float delayPoint = Time.realtimeSinceStartup + 2f;
            while (!animationTriggered && Time.realtimeSinceStartup < delayPoint) {
                yield return null;
            }
        }
        yield return null;
    }

    private void HandleSkillEffect() {
        foreach (TacticsCombatEntity target in action.Targets) {
            target.ApplyStatus(action);
        }
    }

    private void OnAnimationTrigger() {
        animationTriggered = true;
    }

    public IEnumerator PlayEffect(GameObject visual, EffectDescription desc, TacticsEffectData data) {
        if (desc == null) {
            yield break;
        }
        // The delay is skipped entirely when DontWait is set, even if it is positive.
        if (desc.delay > 0 && !desc.DontWait) {
            yield return new WaitForSeconds(desc.delay);
        }
        if (desc.prefab == null) {
            yield break;
        }
        bool hasProjectile = false;
        if (desc.prefab != null) {
            // Spawned under this object, then reparented to the visual before the spawn point
            // below sets its world position.
            GameObject fx = Instantiate(desc.prefab, transform);
            fx.transform.SetParent(visual.transform);
            fx.transform.Identity();
            SkinnedMeshRenderer mesh = null;
            switch (desc.spawnPoint) {
                case EffectDescription.EffectSpawnLocation.Top:
                    mesh = visual.GetComponentInChildren<SkinnedMeshRenderer>();
                    if (mesh != null) {
                        // Top of the mesh's world bounds: center (0,1,0) with extents (0.5,1,0.5)
                        // gives (0,2,0).
                        fx.transform.position = mesh.bounds.center + Vector3.Project(mesh.bounds.extents, Vector3.up);
                    }
                    break;
                case EffectDescription.EffectSpawnLocation.Midpoint:
                    mesh = visual.GetComponentInChildren<SkinnedMeshRenderer>();
                    if (mesh != null) {
                        fx.transform.position = mesh.bounds.center;
                    }
                    break;
                case EffectDescription.EffectSpawnLocation.Weaponpoint:
                    Transform point = visual.transform.FindInHierarchy("weaponpoint");
                    if (point) {
                        fx.transform.position = point.position;
                    }
                    break;
                case EffectDescription.EffectSpawnLocation.Root:
                default:
                    break;
            }
            // An EffectHelper marks the prefab as a projectile that flies in from the actor.
            EffectHelper effect = fx.GetComponent<EffectHelper>();
            if (effect != null) {
                TacticsSkillEffectProjectile projectile = fx.AddComponent<TacticsSkillEffectProjectile>();
                projectile.Populate(data);
                hasProjectile = true;
            }
            // Destruction after duration is scheduled whether or not this coroutine waits for it.
            StartCoroutine(CombatVisualUtils.Instance.WaitToDestroyObject(fx, desc.duration));
        }
        if (desc.duration > 0 && !desc.DontWait) {
            yield return new WaitForSeconds(desc.duration);
        }
        // A finished projectile counts as the trigger and releases the actor and target waits.
        if (hasProjectile) {
            animationTriggered = true;
        }
    }
}

/// <summary>
/// Makes a spawned effect fly in from the acting unit. Populate computes a start point on the
/// actor, and iTween.MoveFrom places the object there and moves it linearly back to where it was
/// spawned over the effect's duration.
/// </summary>
public class TacticsSkillEffectProjectile : MonoBehaviour {

    /// <summary>
    /// The effect code above adds and populates this component in one step, so this Midpoint
    /// default is the point used there.
    /// </summary>
    public EffectDescription.EffectSpawnLocation SpawnLocation = EffectDescription.EffectSpawnLocation.Midpoint;

    public void Populate(TacticsEffectData data) {
        // Nothing moves when data, its actor or its effect is null.
        if (data != null) {
            if (data.actor != null && data.effect != null) {
                SkinnedMeshRenderer mesh = null;
                Vector3 pos = data.actor.transform.position;
                switch (SpawnLocation) {
                    case EffectDescription.EffectSpawnLocation.Top:
                        mesh = data.actor.GetComponentInChildren<SkinnedMeshRenderer>();
                        if (mesh != null) {
                            pos = mesh.bounds.center + Vector3.Project(mesh.bounds.extents, Vector3.up);
                        }
                        break;
                    case EffectDescription.EffectSpawnLocation.Midpoint:
                        mesh = data.actor.GetComponentInChildren<SkinnedMeshRenderer>();
                        if (mesh != null) {
                            pos = mesh.bounds.center;
                        }
                        break;
                    case EffectDescription.EffectSpawnLocation.Weaponpoint:
                        Transform point = data.actor.transform.FindInHierarchy("weaponpoint");
                        if (point != null) {
                            pos = point.position;
                        }
                        break;
                    case EffectDescription.EffectSpawnLocation.Root:
                    default:
                        break;
                }
                iTween.MoveFrom(gameObject, iTween.Hash(
                    "position", pos,
                    "time", data.effect.duration,
                    "easetype", iTween.EaseType.linear
                ));
            }
        }
    }
}
