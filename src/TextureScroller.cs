/*
 * Scrolls a texture over time, either by shifting a RawImage's uvRect or by shifting a material's
 * main texture offset.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextureScroller : MonoBehaviour
{
   public float SpeedX = 0.5f;
        public float SpeedY;
        public RawImage image;
        [SerializeField] private Material mat;

        void Update()
        {
                var scrollX = Time.time * SpeedX;
                var scrollY = Time.time * SpeedY;

                if (image)
                {
                        // Only the x offset changes here; the width and height of the current
                        // uvRect are kept.
                        image.uvRect = new Rect(scrollX, 0, image.uvRect.width, image.uvRect.height);
                }
                else if (mat)
                {
                        mat.mainTextureOffset = new Vector2(scrollX, scrollY);
                }
        }

        /// <summary>
        /// Takes the material from a LineRenderer on the same object, for use when no RawImage is
        /// set.
        /// </summary>
        public void GetMat()
        {
                this.mat = GetComponent<LineRenderer>().material;
        }
}
