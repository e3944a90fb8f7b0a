using UnityEngine;
using UnityEngine.UI;

namespace WOK.Controllers
{
    /// <summary>
    /// Renders renderCamera into a screen-sized texture shown by wallRawImage.
    /// </summary>
    public class WallRendererController : MonoBehaviour
    {
        [SerializeField]
        private Camera renderCamera;

        [SerializeField]
        private RawImage wallRawImage;

        /// <summary>
        /// Call again after the screen size changes; Release runs first, so the old texture is
        /// returned.
        /// </summary>
        public void Init()
        {
            // Release any existing RT first to avoid double allocations
            Release();

            // Grab screen size
            int w = Screen.width;
            // Sizes use pixels at call time and do not follow later resizes.
            int h = Screen.height;

            // Request a temporary RT big enough for full-screen, with a 24-bit depth buffer
            RenderTexture rt = RenderTexture.GetTemporary(w, h, depth: 24);

            // Point the camera at it
            renderCamera.targetTexture = rt;
            // The RawImage keeps this texture after Release, which leaves it pointing at a pooled
            // texture.
            wallRawImage.texture = rt;

            // (Re)enable camera rendering
            renderCamera.enabled = true;
        }

        /// <summary>
        /// Safe to call twice, since the target is null after the first call.
        /// </summary>
        public void Release()
        {
            // Leaves early when no camera is assigned.
            if (renderCamera == null)
            {
                return;
            }

            // Return our temporary RT back into the pool
            if (renderCamera.targetTexture != null)
            {
                RenderTexture.ReleaseTemporary(renderCamera.targetTexture);
                renderCamera.targetTexture = null;
            }

            // Turn off camera until next Init()
            renderCamera.enabled = false;
        }
    }
}
