/*
 * Pools UILineRenderers, enabling each one when it is handed out and disabling it when it is
 * released.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

[System.Serializable]
public class UILineRendererPool : Pooler<UILineRenderer>
{
	public override UILineRenderer GetAvailable()
	{
        UILineRenderer lineRenderer = base.GetAvailable();
        lineRenderer.enabled = true;
		return lineRenderer;
	}

	public override void Release(UILineRenderer t)
	{
		base.Release(t);
        t.enabled = false;
	}

    public override void ReleaseAll()
    {
        base.ReleaseAll();

        // Disables every inactive renderer, including those released before this call.
        foreach (UILineRenderer element in InactivePool)
        {
            element.enabled = false;
        }
    }
}
