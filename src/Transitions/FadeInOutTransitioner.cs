/*
 * Moves a full-screen overlay's alpha toward a target by one full swing every m_Duration seconds:
 * FadeOut and FadeIn only set the target, Update does the stepping, and the engine's scene-loaded
 * event turns the target back to zero. A new instance starts at zero alpha and zero target, so it
 * destroys itself on its first Update unless FadeOut is called first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalreLin.Algebra.Transitions
{
	/// <summary>
	/// Covers the screen with m_Texture: FadeOut ramps it to opaque; after the next scene load it
	/// fades back in and destroys itself.
	/// </summary>
	public class FadeInOutTransitioner : MonoBehaviour
	{
		public Texture2D m_Texture;
		public float m_Duration = 0.5f;

		private float m_Alpha;
		private float m_Target;

		private void Awake()
		{
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		private void OnDestroy()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}

		private void OnSceneLoaded(Scene _Scene, LoadSceneMode _Mode)
		{
			FadeIn();
		}

		public void FadeOut()
		{
			m_Target = 1f;
		}

		public void FadeIn()
		{
			m_Target = 0f;
		}

		public bool IsFadeCompleted()
		{
			return m_Alpha == m_Target;
		}

		private void Update()
		{
			float lStep = Time.deltaTime / m_Duration;
			// With m_Duration 0.5 and a 0.02 s frame the step is 0.04, and Min and Max make alpha
			// land exactly on the target, which the exact equality in IsFadeCompleted needs.
			m_Alpha = m_Alpha < m_Target ? Mathf.Min(m_Target, m_Alpha + lStep) : Mathf.Max(m_Target, m_Alpha - lStep);
			if (m_Target == 0f && m_Alpha == 0f)
			{
				Destroy(gameObject);
			}
		}

		private void OnGUI()
		{
			if (m_Alpha > 0f && m_Texture != null)
			{
				GUI.color = new Color(1f, 1f, 1f, m_Alpha);
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_Texture);
				GUI.color = Color.white;
			}
		}
	}
}
