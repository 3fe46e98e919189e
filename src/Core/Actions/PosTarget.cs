/*
 * Stores a target position together with a time and an alpha that defaults to 1. It only holds
 * this data and has no behaviour.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions
{
    public class PosTarget
    {
        //********************************************************************************************************
        // Les Membres
        public Vector2 m_P;
        public float m_Alpha;
        public float m_Time;

        //********************************************************************************************************
        // Les Methodes
        public PosTarget(Vector2 _P, float _Time, float _Alpha = 1.0f)
        {
            m_P = _P;
            m_Time = _Time;
            m_Alpha = _Alpha;
        }
    }
}
