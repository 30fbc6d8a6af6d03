// Stand-in for the Unity engine (UI/media): audio components; they keep play state only, no sound is made.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		// Playback position in seconds.
		public float time { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }

		public void Stop()
		{
			isPlaying = false;
			time = 0f;
		}
	}
}
