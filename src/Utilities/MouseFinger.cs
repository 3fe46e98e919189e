using System;
using UnityEngine;

using TalreLin.LegacyGUIElements;


namespace TalreLin.Algebra.Utilities
{
    /// <summary>
    /// Every test here reads the same per-frame input, so results hold only within the frame where
    /// the press or release happened. On iOS touches are used; on every other platform the "Fire1"
    /// button and the mouse position stand in for a finger.
    /// </summary>
    public class MouseFinger
    {
        // UNIFIES TOUCH AND MOUSE CONTROL

        /////////////////
        //GUI ELEMENTS//
        ///////////////
        public static bool TestButtonDown(GUIElement _gt)
        {
            //if the game is running on iOS, we look for finger touches on the surface
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Only the first touch in the Began phase is tested; a later new touch in the same
                // frame is never looked at, even if it would hit.
                foreach (Touch tt in Input.touches)
                    if (tt.phase == TouchPhase.Began)
                        return HitTest(_gt, tt.position);
            }
            else//else we use the mouse
            {
                if (Input.GetButtonDown("Fire1"))
                    return HitTest(_gt,Input.mousePosition);
            }

            return false;
        }

        public static bool TestButtonUp(GUIElement _gt)
        {
            //if the game is running on iOS, we look for finger touches on the surface
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                foreach (Touch tt in Input.touches)
                    if (tt.phase == TouchPhase.Ended)
                        return HitTest(_gt, tt.position);
            }
            else//else we use the mouse
            {
                if (Input.GetButtonUp("Fire1"))
                    return HitTest(_gt, Input.mousePosition);
            }
            return false;
        }

        private static bool HitTest(GUIElement _gt,Vector2 pos)
        {
            // Touch and mouse positions are in screen pixels with the origin at the bottom left,
            // and are passed to the element unflipped.
            return _gt.HitTest(new Vector3(pos.x,pos.y,0));
        }
		
        /////////////////////
        //GENERAL INTERFACE//
        /////////////////////

        public static bool TestButtonDown(Rect _Where)
        {
            //if the game is running on iOS, we look for finger touches on the surface
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                foreach (Touch tt in Input.touches)
                {
                    Vector2 pos = tt.position;
                    if (tt.phase == TouchPhase.Began)
                    {
                        // Rect areas are given with y growing downward, so the bottom-left input y
                        // is flipped. With a screen 768 high, a touch at y 700 is tested at y 68.
                        pos.y = Screen.height - pos.y;
                        if (_Where.Contains(pos))
                            return true;
                    }
                }
            }
            else
            {
                if (Input.GetButtonDown("Fire1"))
                {
                    Vector2 pos = Input.mousePosition;
                    pos.y = Screen.height - pos.y;
                    if (_Where.Contains(pos))
                        return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Unlike the press test, every touch ending this frame is checked, so any lifted finger
        /// inside the area counts.
        /// </summary>
        public static bool TestButtonUp(Rect _Where)
        {
            //if the game is running on iOS, we look for finger touches on the surface
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                foreach (Touch tt in Input.touches)
                {
                    Vector2 pos = tt.position;

                    if (tt.phase == TouchPhase.Ended)
                    {
                        pos.y = Screen.height - pos.y;
                        if (_Where.Contains(pos))
                            return true;
                    }

                }
            }
            else return TestButtonUpNoMultiTouch(_Where);
            return false;
        }

        public static bool TestButtonUpNoMultiTouch(Rect _Where)
        {
            if (Input.GetButtonUp("Fire1"))
            {
                Vector2 pos = Input.mousePosition;
                pos.y = Screen.height - pos.y;
                return _Where.Contains(pos);
            }
            return false;
        }

		
        /// <summary>
        /// True while any touch that was not cancelled is over the area, so a finger that lands
        /// outside and slides in also counts.
        /// </summary>
        public static bool TestButton(Rect _Where)
        {
            //if the game is running on iOS, we look for finger touches on the surface
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                foreach (Touch tt in Input.touches)
                {
                    Vector2 pos = tt.position;
                    if (tt.phase != TouchPhase.Canceled)
                    {
                        pos.y = Screen.height - pos.y;
                        if (_Where.Contains(pos))
                            return true;
                    }
                }
            }
            else return TestButtonNoMultiTouch(_Where);
            return false;
        }

        public static bool TestButtonNoMultiTouch(Rect _Where)
        {
            if (Input.GetButton("Fire1"))
            {
                Vector2 pos = Input.mousePosition;
                pos.y = Screen.height - pos.y;
                return _Where.Contains(pos);
            }
            return false;
        }
    }
}
