/*
 * Its collider is active only while the age gate is open, and clicking it closes and clears the
 * gate.
 */
using UnityEngine;

namespace TalreLin.Algebra.Menus.AgeGate
{
	public class AgeGateLocker : MonoBehaviour
	{
		public AgeGatePopUp m_AgeGate;

		private void Update()
		{
			 GetComponent<Collider>().enabled = m_AgeGate.IsOpened;
		}

		private void OnMouseDown()
		{
			m_AgeGate.Reset();
		}
	}
}
