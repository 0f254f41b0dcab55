/*
 * The scene object for one rift map node. Populate places it at the position the manager gives for
 * its X and Y, activates it, starts an async load of its image prefab and sometimes adds a random
 * cloud. The Follower property forwards to the WorldToCanvasFollower, so a label can track the
 * node.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RiftMapNode : MonoBehaviour
{
    private ServiceRiftMapNode _node;
    [SerializeField]
    private WorldToCanvasFollower WtCF;
    [SerializeField]
    private List<Transform> Clouds;

    public static string ResourcePath
    {
        get { return "MapNodes/RiftNode"; }
    }
    public Transform Follower
    {
        get { return WtCF != null ? WtCF.follower : null; }
        set
        {
            if (WtCF != null)
                WtCF.follower = value;
        }
    }

    public void Start()
    {
    }

    public void OnEnable()
    {
    }

    public void Populate(ServiceRiftMapNode data)
    {
        _node = data;
        transform.localPosition = Managers.RiftMap.GetPosition(_node.X, _node.Y);
        gameObject.SetActive(true);

        Refresh();

		// Integer Random.Range excludes the upper bound, so this draws 1 to 4 and a cloud appears
		// about one time in four. The cloud is offset from the node by -300 to 299 units in x and
		// z.
		if (UnityEngine.Random.Range(1, 5) == 1)
        {
            Transform cloud = AssetUtils.CreateChild<Transform>(transform, Clouds[UnityEngine.Random.Range(0, Clouds.Count)]);
            cloud.transform.localPosition = new Vector3(UnityEngine.Random.Range(-300, 300), 0, UnityEngine.Random.Range(-300,300));
            cloud.gameObject.SetActive(true);
        }
        
    }

    public void Refresh()
    {
        if (_node.ImageAsset != null)
        {
            StartCoroutine(LoadImage(_node.ImageAsset));
        }
    }

    public IEnumerator LoadImage(ServiceAssetPrefabData PrefabData)
    {
        yield return StartCoroutine(PrefabData.LoadAsync<GameObject>(delegate (GameObject prefab)
        {
            if (prefab != null)
            {
                Instantiate(prefab, transform);
            }
        }));
    }
}
