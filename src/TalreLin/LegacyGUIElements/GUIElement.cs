using UnityEngine;

namespace TalreLin.LegacyGUIElements
{
    /// <summary>
    /// Base of the legacy GUI elements, which the engine no longer has.
    /// </summary>
    public abstract class GUIElement : MonoBehaviour
    {
        /// <summary>
        /// screenPos is in pixels with the origin at the bottom left.
        /// </summary>
        public virtual bool HitTest(Vector3 screenPos)
        {
            return false;
        }
    }
}
