/*
 * Holds a card name and its definition, drawn as one GUI label row placed 25 units per num below
 * yPos.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Equations
{
    public class ComplexCardPrototype
    {
        public string cardName;
        public string definition;	

        public void OnGUI(int num, int yPos)
        {
            GUI.Label(new Rect(100, yPos + num * 25, 400, 25), cardName + " = " + definition);
        }
    }
}
