/*
 * Keeps the object carrying this component alive across scene loads by marking it in Awake.
 */
using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
    public class DontDestroyOnLoad : MonoBehaviour
    {
        void Awake()
        {
            Object.DontDestroyOnLoad(gameObject);
        }
    }
}
