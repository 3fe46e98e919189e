/*
 * On start, writes AppStatusManager.StopDate in long date format ("D") into the GUIText of the
 * object named StopDate.
 */
using TalreLin.Algebra.App;
using TalreLin.LegacyGUIElements;
using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
    public class ExpirationDateDisplayer : MonoBehaviour
    {
        private void Start()
        {
            GameObject.Find("StopDate").GetComponent<GUIText>().text = AppStatusManager.StopDate.ToString("D");
        }
    }
}
