/*
 * Returns true only in the Unity editor with a screen narrower than 1000 pixels, so built players
 * always get false.
 */
using UnityEngine;

namespace TalreLin.Algebra.Utilities {
    public class HardwareUtility
    {
        public static bool isSmallMobileDevice()
        {
            return Application.isEditor && Screen.width < 1000;
        }
    }
}
