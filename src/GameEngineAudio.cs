using UnityEngine;

/// <summary>
/// The menus' sounds: button clicks, one-shot clips and the background music, whose volume can be
/// faded. Muting is a player setting, kept in the save (GameEngineStorage) as "MuteAllAudio".
/// </summary>
[Prefab]
public class GameEngineAudio : GameEngineSingleton<GameEngineAudio>
{
	public AudioSource audioSourceBackground;
	public AudioSource audioSourceOneShot;
	public AudioSource audioSourceExclusive;
	public AudioClip audioClipClick;
	public AudioClip audioClipClickBack;

	bool _muteAllAudio;
	float fadeFrom;
	float fadeTo;
	float fadeTime;
	float fadeElapsed;
	bool fading;

	/// <summary>
	/// Muted: no clicks, one-shots or music start, and the listener volume is 0.
	/// </summary>
	public bool muteAllAudio
	{
		get { return _muteAllAudio; }
		set
		{
			_muteAllAudio = value;
			AudioListener.volume = value ? 0f : 1f;
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("MuteAllAudio", value);
			GameEngineSingleton<GameEngineStorage>.Instance.Save();
		}
	}

	void Awake()
	{
		audioSourceBackground.loop = true;
		_muteAllAudio = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("MuteAllAudio", false);
		AudioListener.volume = _muteAllAudio ? 0f : 1f;
	}

	void Update()
	{
		if (!fading)
			return;
		// Unscaled, so a fade also runs while the game is paused.
		fadeElapsed += Time.unscaledDeltaTime;
		if (fadeElapsed >= fadeTime)
		{
			audioSourceBackground.volume = fadeTo;
			fading = false;
		}
		else
		{
			audioSourceBackground.volume = Mathf.Lerp(fadeFrom, fadeTo, fadeElapsed / fadeTime);
		}
	}

	public void Click(bool back = false)
	{
		PlayOneShot(back ? audioClipClickBack : audioClipClick);
	}

	/// <summary>
	/// Plays the clip once. exclusive plays it on its own source, stopping the clip that source
	/// played before, so a sound that is triggered again restarts rather than piling up; other
	/// one-shots overlap.
	/// </summary>
	public void PlayOneShot(AudioClip clip, bool exclusive = false, float volume = 1f)
	{
		if (clip == null || _muteAllAudio)
			return;
		if (exclusive)
		{
			audioSourceExclusive.Stop();
			audioSourceExclusive.clip = clip;
			audioSourceExclusive.volume = volume;
			audioSourceExclusive.Play();
		}
		else
		{
			audioSourceOneShot.PlayOneShot(clip, volume);
		}
	}

	public void PlayBackgroundMusic()
	{
		if (_muteAllAudio || audioSourceBackground.isPlaying)
			return;
		audioSourceBackground.Play();
	}

	public void StopBackgroundMusic()
	{
		fading = false;
		audioSourceBackground.Stop();
	}

	/// <summary>
	/// Moves the music volume to vol over fade seconds (0: at once).
	/// </summary>
	public void SetBackGroundMusicVolume(float vol, float fade)
	{
		if (fade <= 0f)
		{
			fading = false;
			audioSourceBackground.volume = vol;
			return;
		}
		fadeFrom = audioSourceBackground.volume;
		fadeTo = vol;
		fadeTime = fade;
		fadeElapsed = 0f;
		fading = true;
	}

	public float GetBackGroundMusicVolume()
	{
		return audioSourceBackground.volume;
	}
}
