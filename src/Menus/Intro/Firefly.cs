/*
 * Nudges this object's local x and z by a small random amount on every physics step, scaled by
 * nervous, so it jitters in place.
 */
using UnityEngine;

namespace TalreLin.Algebra.Menus.Intro
{
    public class Firefly : MonoBehaviour
    {
        public float nervous = 0.8f;

        void Start()
        {
        }

        void FixedUpdate()
        {
            Vector3 localPos = transform.localPosition;

            localPos.x += nervous * Random.Range(-0.2f, 0.2f);
            localPos.z += nervous * Random.Range(-0.2f, 0.2f);

            transform.localPosition = localPos;
        }
    }
}
