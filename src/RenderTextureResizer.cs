/*
 * Gives the camera a new render texture sized to the current screen, shows it in the RawImage and
 * sets the aspect fitter to the screen ratio. It runs on Awake and from the Refresh context-menu
 * item.
 */
using UnityEngine;
using UnityEngine.UI;

public class RenderTextureResizer : MonoBehaviour
{
    [SerializeField] private Camera camera;
    [SerializeField] private RawImage image;
    [SerializeField] private AspectRatioFitter aspectFitter;
    
    private void Reset()
    {
        image = GetComponent<RawImage>();
        aspectFitter = image.GetComponent<AspectRatioFitter>();
    }

    public void Awake()
    {
        Refresh();
    }

    [ContextMenu("Refresh")]
    private void Refresh()
    {
        var screenSize = new Vector2(Screen.width, Screen.height);
		if (camera)
        {
            if (camera.targetTexture != null)
            {
                // The previous texture is released before it is replaced so its GPU memory is not
                // kept.
                camera.targetTexture.Release();
            }
            camera.targetTexture = new RenderTexture((int)screenSize.x, (int)screenSize.y, 24);//webgl do not use MSAA
            image.texture = camera.targetTexture;
        }

        if (aspectFitter)
        {
            // A 1920 by 1080 screen gives an aspect ratio of about 1.78.
            aspectFitter.aspectRatio = screenSize.x / screenSize.y;
        }
    }
}
