/*
 * Keeps Unity objects in active and inactive lists so they can be reused instead of recreated. It
 * does not change an object's enabled state; subclasses do that.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pooler<T> where T : Object
{
    [SerializeField]
    protected T Template;

    [SerializeField]
    protected List<T> ActivePool = new List<T>();

    [SerializeField]
    protected List<T> InactivePool = new List<T>();

    public virtual T GetAvailable()
    {
        T item = null;

        if (InactivePool.Count > 0)
        {
            // Takes the first inactive item, or clones Template when none are left.
            item = InactivePool[0];
            InactivePool.Remove(item);
        }
        else
        {
            item = Object.Instantiate(Template);
        }

        ActivePool.Add(item);
        return item;
    }

    public virtual void Release(T t)
    {
        // Items that are not active are ignored, so releasing the same item twice has no effect.
        if (ActivePool.Contains(t))
        {
            ActivePool.Remove(t);
            InactivePool.Add(t);
        }
    }

    public virtual void ReleaseAll()
    {
        InactivePool.AddRange(ActivePool);
        ActivePool.Clear();
    }
}
