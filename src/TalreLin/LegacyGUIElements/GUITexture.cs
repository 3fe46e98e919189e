/*
 * Draws a texture as a quad placed in front of a camera. The camera is the first one whose culling
 * mask includes this object's layer. Initialize builds the quad with its own Unlit/Transparent
 * material and attaches a GUITextureUpdater, which sets the quad's size and position from
 * pixelInset and this transform. Update copies any newly assigned texture into the material.
 * LateUpdate repositions the quad when the transform changes, and the render queue follows the
 * local z. Hit tests and screen rects come from projecting the quad renderer's world bounds
 * through that camera.
 */
using System.Linq;
using UnityEngine;

namespace TalreLin.LegacyGUIElements
{
    public class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color;
        /// <summary>
        /// Pixel-space offset and size of the quad; GUITextureUpdater reads it in UpdatePos for
        /// both placement and scale.
        /// </summary>
        public Rect pixelInset;
        public RectOffset border;
        private Camera cameraRenderingThisObject;
        private GameObject meshObject;
        private MeshRenderer meshObjectRenderer;
        private GUITextureUpdater updater;
        private Material meshMaterial;
        /// <summary>
        /// Guards Initialize, which both Awake and GetScreenRect call, so the quad is built at most
        /// once.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Last local z turned into a render queue, so the queue is only rewritten when z changes.
        /// </summary>
        private float lastLocalZ;

        private void Awake()
        {
            Initialize();
        }

        private void Initialize()
        {
            if (initialized)
            {
                return;
            }

            // Set before the camera lookup, so a failed lookup is not repeated on later calls and
            // the mesh fields stay unset.
            initialized = true;
            cameraRenderingThisObject = FindCameraRenderingThisObject();

            if (cameraRenderingThisObject != null)
            {
                CreateMeshRepresentation();
            }
            else
            {
                Debug.LogError("can't find camera rendering this object:" + gameObject.name, gameObject);
            }
        }

        private void Update()
        {
            // if not identical

            if (meshMaterial.mainTexture != texture)
            {
                // Lets a texture assigned to the public field at runtime reach the private
                // material on the next frame.
                meshMaterial.mainTexture = texture;
            }
        }

        private void LateUpdate()
        {
            if (transform.hasChanged)
            {
                // Runs only on frames where Unity has flagged the transform as changed.
                UpdateQuad();
            }
        }

        public void UpdateQuad()
        {
            updater.UpdatePos();
            UpdateRenderingOrder();
        }

        private Camera FindCameraRenderingThisObject()
        {
            // Takes cameras in FindObjectsOfType order and returns the first whose mask has this
            // layer's bit, or null when none does.
            return (from c in FindObjectsOfType<Camera>()

                where CameraCullingLayerIncludesLayer(c, gameObject.layer)

                select c).FirstOrDefault();
        }

        private void CreateMeshRepresentation()
        {
            meshObject = GameObject.CreatePrimitive(PrimitiveType.Quad);
            // The primitive comes with a collider, which is switched off so the quad takes no part
            // in physics.
            meshObject.GetComponent<Collider>().enabled = false;
            // Parenting to the camera makes the quad follow the camera's movement.
            meshObject.transform.SetParent(cameraRenderingThisObject.transform);
            meshObject.name = gameObject.name;
            meshMaterial = new Material(Shader.Find("Unlit/Transparent"));
            meshMaterial.mainTexture = texture;
            meshObjectRenderer = meshObject.GetComponent<MeshRenderer>();
            meshObjectRenderer.material = meshMaterial;
            meshObject.layer = gameObject.layer;
            // Must run after meshObjectRenderer is assigned, because it writes that renderer's
            // material.
            ConvertZToRenderingOrder();

            updater = meshObject.AddComponent<GUITextureUpdater>();
            // Init computes the per-pixel scale and places the quad once, before any LateUpdate.
            updater.Init(cameraRenderingThisObject, this, meshObjectRenderer);
        }

        private void UpdateRenderingOrder()
        {
            if (lastLocalZ != transform.localPosition.z)
            {
                ConvertZToRenderingOrder();
            }
        }

        private void ConvertZToRenderingOrder()
        {
            lastLocalZ = transform.localPosition.z;
            // The queue is offset from 3000, Unity's transparent queue, by ten steps per unit of
            // z. For example, z 1.5 gives 3015 and z -0.3 gives 2997, so a higher z draws later,
            // on top.
            meshObjectRenderer.sharedMaterial.renderQueue = 3000 + Mathf.RoundToInt(lastLocalZ * 10);
        }

        public bool CameraCullingLayerIncludesLayer(Camera cam, int layerMask)
        {
            // The second argument is a layer index and is shifted into a bit. For example, layer 5
            // tests bit value 32 of the mask.
            return ((cam.cullingMask & (1 << layerMask)) > 0);
        }

        public Rect GetScreenRect()
        {
            // Lets callers ask for the rect before Awake has run.
            if (!initialized)
            {
                Initialize();
            }

            var min = cameraRenderingThisObject.WorldToScreenPoint(meshObjectRenderer.bounds.min);
            var max = cameraRenderingThisObject.WorldToScreenPoint(meshObjectRenderer.bounds.max);
            // Screen-pixel rect from the projected bounds corners, with the origin at the
            // bottom-left as WorldToScreenPoint gives it.
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }

        public override bool HitTest(Vector3 v)
        {
            var v0 = cameraRenderingThisObject.WorldToScreenPoint(meshObjectRenderer.bounds.min);
            var v1 = cameraRenderingThisObject.WorldToScreenPoint(meshObjectRenderer.bounds.max);
            // Flattening z makes the box zero-deep, so a point must have z 0 to test inside, as
            // Input.mousePosition does.
            v0.z = 0;
            v1.z = 0;
            var bound
                = new Bounds
                {
                    min = v0,
                    max = v1
                };
            return bound.Contains(v);
        }
    }
}
