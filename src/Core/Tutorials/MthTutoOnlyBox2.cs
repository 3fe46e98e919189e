/*
 * Sets up a game-rule fade-screen tutorial with its own image, its class name as text, a position
 * and an alpha before base setup runs, and returning false turns off drawing of the background.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials
{
    public class MthTutoOnlyBox2 : MthTutoFadeScreen
    {
        public override void StartAction()
        {
            m_Tex = (Texture2D)Resources.Load("Images/Tuto/RuleIsole2");

            m_Texte = GetType().Name;
            m_TextePos = new Vector2(100,250);
            m_TexteAlpha = -3.0f;
            m_Type = MthTutoBase.Type.GameRule;
            base.StartAction();
        }

        public override bool DrawBackground()
        {
            return false;
        }
    };
}
