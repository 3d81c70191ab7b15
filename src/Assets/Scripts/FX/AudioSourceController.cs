using UnityEngine;

//==============================================================
// Attached : objects with an AudioSource (weapon FX sounds, music)
// Description : Plays its AudioSource at its own volume scaled by the master volume and
//               the music or sounds volume of the options
//==============================================================
public class AudioSourceController : MonoBehaviour
{
	public static float MasterVolume = 1.0f;
	public static float MusicVolume = 1.0f;
	public static float SoundsVolume = 1.0f;

	public bool IsMusic = false;

	private AudioSource m_source;
	private float m_baseVolume;

	private void Awake()
	{
		m_source = GetComponent<AudioSource>();
		m_baseVolume = m_source.volume;
	}

	// Follow the options while playing
	private void Update()
	{
		if (m_source.isPlaying)
			m_source.volume = Volume;
	}

	public void Play()
	{
		m_source.volume = Volume;
		m_source.Play();
	}

	public void Stop()
	{
		m_source.Stop();
	}

	public bool IsPlaying
	{
		get { return m_source.isPlaying; }
	}

	private float Volume
	{
		get { return m_baseVolume * MasterVolume * (IsMusic ? MusicVolume : SoundsVolume); }
	}
}
