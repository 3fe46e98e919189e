/*
 * Spins a particle emitter in an outward spiral around a screen point for a set time. StartAction
 * records the start time and puts the emitter at radius 0.75 and angle -2pi/3 from the centre.
 * Each later DoAction call starts the particle system if needed and advances the spiral, returning
 * true until the time runs out, when it stops the emitter and returns false.
 */
using System;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	public class ActionParticleWizz : ActionBase
	{
		private GameObject m_Emitter;

		private float m_HowLong;

		private float m_StartTime;

		private Vector3 m_Center;

		private float m_Radius;

		private float m_Theta;

		public ActionParticleWizz(GameObject _Emitter, float _HowLong, Vector2 _Center)
		{
			m_Emitter = _Emitter;
			m_HowLong = _HowLong;
			// Maps a point on a 1024 by 768 layout to local units, with x widened by the aspect
			// ratio and y flipped; on a 4:3 screen, (768, 192) becomes (3.8, 2.85).
			m_Center.x = (_Center.x - 512f) * 11.4f / 1024f * Screen.width / Screen.height;
			m_Center.y = (0f - (_Center.y - 384f)) * 11.4f / 768f;
			m_Center.z = 0f;
			m_Theta = -(float)Math.PI * 2f / 3f;
			m_Radius = 0.75f;
		}

		public override void StartAction()
		{
			m_StartTime = Time.time;
			Vector3 localPosition = m_Center;
			localPosition.x += m_Radius * Mathf.Cos(m_Theta);
			localPosition.y += m_Radius * Mathf.Sin(m_Theta);
			m_Emitter.transform.localPosition = localPosition;
		}

		public override bool DoAction()
		{
			if (Time.time > m_StartTime + m_HowLong)
			{
				EndAction();
				return false;
			}
			ParticleSystem component = m_Emitter.GetComponent<ParticleSystem>();
			if (!component.isPlaying)
			{
				component.Play();
			}
			// The angle grows by 5pi radians, or 2.5 turns, per second, while the radius grows by
			// 0.1 per second from 0.75.
			m_Theta += Time.deltaTime * (float)Math.PI * 5f;
			m_Radius += 0.1f * Time.deltaTime;
			Vector3 localPosition = m_Center;
			localPosition.x += m_Radius * Mathf.Cos(m_Theta);
			localPosition.y += m_Radius * Mathf.Sin(m_Theta);
			m_Emitter.transform.localPosition = localPosition;
			return true;
		}

		public override void EndAction()
		{
			m_Emitter.GetComponent<ParticleSystem>().Stop();
		}
	}
}
