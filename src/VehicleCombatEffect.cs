/*
 * Coroutine host that destroys its GameObject after the given scaled-time seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VehicleCombatEffect : MonoBehaviour {
    public IEnumerator EndEffect(float wait) {
        yield return new WaitForSeconds(wait);
        Destroy(gameObject);
    }
}
