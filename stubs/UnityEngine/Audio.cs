// Stand-in for UnityEngine.AudioSource and AudioClip (Unity 4 engine): plain state, no sound; not the real engine.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// host: set by whoever makes the clip (the sound files are not written).
		public float length;
	}

	public class AudioSource : Behaviour
	{
		bool m_playing;
		float m_start;

		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;

		// Playing from Play() until Stop() or the clip's end (a source without a clip plays until stopped).
		public bool isPlaying { get { return m_playing && (clip == null || loop || Time.time - m_start < clip.length / System.Math.Abs(pitch)); } }
		public void Play() { m_playing = true; m_start = Time.time; }
		public void Stop() { m_playing = false; }
	}
}
