using TalreLin.Algebra.App;
using UnityEngine;

namespace TalreLin.Algebra.Audio
{
	/// <summary>
	/// Plays sound effects and the looping music on a persistent object made at first use. The
	/// effect volume scales every clip, the music volume the music.
	/// </summary>
	public class AudioManager : MonoBehaviour
	{
		public static float m_MusicVol = 0.75f;
		public static float m_SoundEffectVol = 0.75f;

		private static AudioManager instance;
		private AudioSource m_Music;
		private float m_MusicBaseVol;

		public static AudioManager Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject lGo = new GameObject("AudioManager");
					DontDestroyOnLoad(lGo);
					instance = lGo.AddComponent<AudioManager>();
				}
				return instance;
			}
		}

		/// <summary>
		/// Each clip gets its own source, so the caller can stop it. A missing clip plays nothing.
		/// </summary>
		public static AudioSource PlayClip2D(AudioClip _Clip, float _Volume)
		{
			AudioSource lSource = Instance.gameObject.AddComponent<AudioSource>();
			lSource.clip = _Clip;
			lSource.volume = _Volume * m_SoundEffectVol;
			if (_Clip != null)
			{
				lSource.Play();
			}
			return lSource;
		}

		public static AudioSource PlayClip2D(string _ResourcePath, float _Volume = 1f)
		{
			return PlayClip2D(Resources.Load(_ResourcePath) as AudioClip, _Volume);
		}

		/// <summary>
		/// The same clip already playing goes on; another one replaces it.
		/// </summary>
		public static void PlayMusic(AudioClip _Clip, float _Volume)
		{
			AudioManager lManager = Instance;
			if (lManager.m_Music == null)
			{
				lManager.m_Music = lManager.gameObject.AddComponent<AudioSource>();
				lManager.m_Music.loop = true;
			}
			lManager.m_MusicBaseVol = _Volume;
			lManager.m_Music.volume = _Volume * m_MusicVol;
			if (_Clip == null || (lManager.m_Music.clip == _Clip && lManager.m_Music.isPlaying))
			{
				return;
			}
			lManager.m_Music.clip = _Clip;
			lManager.m_Music.Play();
		}

		public static void AddMusicVol(float _Delta)
		{
			m_MusicVol = Mathf.Clamp01(m_MusicVol + _Delta);
			if (instance != null && instance.m_Music != null)
			{
				instance.m_Music.volume = instance.m_MusicBaseVol * m_MusicVol;
			}
			AppStatusManager.Instance.SetVolumes(m_MusicVol, m_SoundEffectVol);
		}

		public static void AddSoundEffectVol(float _Delta)
		{
			m_SoundEffectVol = Mathf.Clamp01(m_SoundEffectVol + _Delta);
			AppStatusManager.Instance.SetVolumes(m_MusicVol, m_SoundEffectVol);
		}

		public override string ToString()
		{
			return "music " + m_MusicVol + ", effects " + m_SoundEffectVol;
		}
	}
}
