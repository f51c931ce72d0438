// Stand-in for Unity's audio types: the host engine is not on this machine; only what the game calls.
// No sound is made: a source counts as playing for its clip's length after Play (for ever when looping).

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Seconds.</summary>
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		bool played;
		float playStartTime;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;

		public bool isPlaying {
			get { return played && clip != null && (loop || Time.time - playStartTime < clip.length); }
		}

		public void Play()
		{
			played = true;
			playStartTime = Time.time;
		}

		public void Stop() { played = false; }

		public void PlayOneShot(AudioClip clip) { }
	}
}
