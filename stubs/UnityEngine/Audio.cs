// Stand-in for the Unity engine (audio: AudioSource, AudioClip, AudioListener): holds values and playing flags; there is no sound device.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples;
		public int frequency = 44100;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	public static class AudioListener
	{
		public static float volume = 1f;
		/// <summary>While paused, no AudioSource advances.</summary>
		public static bool pause;
	}

	/// <summary>Playing runs for the clip's length (in unscaled time, times pitch), or on if it loops.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		/// <summary>The playback position in seconds.</summary>
		public float time;

		[NonSerialized] bool playing, destroyWhenDone;
		[NonSerialized] float oneShotLeft;

		public bool isPlaying { get { return playing || oneShotLeft > 0f; } }

		public void Play() { playing = clip != null; time = 0f; }
		public void Stop() { playing = false; time = 0f; oneShotLeft = 0f; }

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null)
				oneShotLeft = Mathf.Max(oneShotLeft, clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
		}

		/// <summary>As Unity: a "One shot audio" object playing the clip there, gone when it ends.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
		{
			if (clip == null)
				return;
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.destroyWhenDone = true;
			source.Play();
		}

		internal override void EngineUpdate()
		{
			if (AudioListener.pause)
				return;
			float dt = Time.unscaledDeltaTime;
			oneShotLeft = Mathf.Max(0f, oneShotLeft - dt);
			if (playing)
			{
				if (clip == null)
					playing = false;
				else
				{
					time += dt * Mathf.Abs(pitch);
					if (time >= clip.length)
					{
						if (loop)
							time = clip.length > 0f ? time % clip.length : 0f;
						else
							Stop();
					}
				}
			}
			if (destroyWhenDone && !isPlaying)
				Destroy(gameObject);
		}
	}
}
