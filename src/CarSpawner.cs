/*
 * Spawns one car at a time at a spawn point and moves it to a target, then repeats. StartSpawner
 * waits, picks a prefab and calls SpawnCar; iTween then calls onComplete here, which destroys the
 * car held in c and starts the next wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarSpawner : MonoBehaviour
{
    [SerializeField]
    private GameObject car1;

    [SerializeField]
    private GameObject car2;

    [SerializeField]
    private GameObject spawn;

    [SerializeField]
    private GameObject target;

    [SerializeField]
    private bool flipped;

    private GameObject c;

    // Use this for initialization
    void Start ()
    {
        StartCoroutine(StartSpawner());
    }

    public IEnumerator StartSpawner()
    {
        yield return new WaitForSeconds(Random.Range(30f, 15f));
        // Unity's integer Random.Range excludes its upper bound, so r runs from 1 to 9 and car2 is
        // chosen about one time in nine.
        int r = Random.Range(1, 10);
        if(r == 1)
        {
            SpawnCar(car2);
        }
        else
        {
            SpawnCar(car1);
        }
    }
    public void SpawnCar(GameObject car)
    {
        
        c = Instantiate(car);
        c.transform.SetParent(target.transform);
        c.transform.position = spawn.transform.position;
        if (flipped)
        {
            c.transform.localScale = new Vector3(-c.transform.localScale.x, c.transform.localScale.y, c.transform.localScale.z);
        }
        // Moves linearly to the local origin of target, its parent, in 3 to 6 seconds.
        iTween.MoveTo(c, iTween.Hash("position", new Vector3(0, 0, 0), "islocal", true, "time", Random.Range(3f, 6f), "easetype", iTween.EaseType.linear, "oncomplete", "onComplete", "oncompletetarget", gameObject));
    }

    public void onComplete()
    {
        Destroy(c);
        StartCoroutine(StartSpawner());
    }
}
