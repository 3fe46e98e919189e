/*
 * Places and scales the quad built by a GUITexture so it sits just past the camera's near plane at
 * the size its pixelInset gives. Init stores the camera, owner and renderer, and works out how
 * much world space one screen pixel covers at that depth. UpdatePos, which the owner calls again
 * when its transform changes, turns the owner's position and inset into a screen point and
 * unprojects it. Update shows or hides the renderer each frame.
 */
using UnityEngine;

namespace TalreLin.LegacyGUIElements
{
    public class GUITextureUpdater : MonoBehaviour
    {
        private Camera cam;
        private GUITexture guiTexture;
        private Vector3 fullscreenQuadScale;
        private Vector3 transformMovementOffset;
        private Vector3 centeredInsideFrustumPosition;
        private MeshRenderer meshObjectRenderer;

        public void Init(Camera cameraRenderingThis, GUITexture texture, MeshRenderer meshRenderer)
        {
            cam = cameraRenderingThis;
            guiTexture = texture;
            meshObjectRenderer = meshRenderer;
            CalculateFullscreenQuadScale();
            UpdatePos();
        }

        private void CalculateFullscreenQuadScale()
        {
            if (cam.orthographic)
            {
                // Orthographic view height is twice orthographicSize. For example, size 5 and
                // aspect 1.6 give a 16 by 10 view, which on a 1600 by 1000 screen is 0.01 world
                // units per pixel.
                fullscreenQuadScale = new Vector3(cam.aspect * cam.orthographicSize * 2, cam.orthographicSize * 2, 1);
            }
            else
            {
                // The quad sits 0.01 beyond the near plane so the near plane does not clip it.
                float nearClip = cam.nearClipPlane + 0.01f;
                // Visible height at distance d is 2·tan(fov/2)·d. For example, fov 60 at d 1 is
                // about 1.155.
                var frustumHeight = Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad * 0.5f) * nearClip * 2.0f;
                fullscreenQuadScale = new Vector3(cam.aspect * frustumHeight, frustumHeight, 1);
            }

            fullscreenQuadScale.x /= Screen.width;
            fullscreenQuadScale.y /= Screen.height;
        }

        public void UpdatePos()
        {
            float nearClip = cam.nearClipPlane + 0.01f;
            centeredInsideFrustumPosition = cam.transform.position + (cam.transform.forward * nearClip);
            transformMovementOffset
                = new Vector3(
                    guiTexture.transform.position.x * Screen.width,
                    guiTexture.transform.position.y * Screen.height,
                    guiTexture.transform.position.z);
            var cornerPos
                = new Vector3(
                    guiTexture.pixelInset.width + guiTexture.pixelInset.x - (guiTexture.pixelInset.width / 2) + transformMovementOffset.x,
                    guiTexture.pixelInset.height + guiTexture.pixelInset.y - (guiTexture.pixelInset.height / 2) + transformMovementOffset.y,
                    nearClip);
            cornerPos = cam.ScreenToWorldPoint(cornerPos);
            // Forces z to the near-plane point's z so every quad shares one depth.
            cornerPos.z = centeredInsideFrustumPosition.z;
            transform.position = cornerPos;
            var localScale
                = new Vector3(
                    fullscreenQuadScale.x * guiTexture.pixelInset.width,
                    fullscreenQuadScale.y * guiTexture.pixelInset.height,
                    1);
            // Multiplies by one plus the owner's scale, so a localScale of 0 gives the exact inset
            // size in pixels.
            localScale.Scale(Vector3.one + guiTexture.transform.localScale);
            transform.localScale = localScale;
        }

        private void Update()
        {
            // The quad shows only when the owning component is enabled, has a texture and its
            // object is active.
            meshObjectRenderer.enabled = guiTexture.enabled && guiTexture.texture != null && guiTexture.gameObject.active;
        }
    }
}
