using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the music and the sound effects. A clip is loaded from Resources by its key under
/// CLIP_FOLDER (a key may name a sub-folder, like the tutorial's "SFX/..."). One looping source
/// plays the music; sounds share a small pool of sources. The music and sound volumes (0 to 1) are
/// kept in PlayerPrefs by SaveAudioSettings.
/// </summary>
public class AudioManager : AbstractManager {
	public const string CLIP_FOLDER = "Audio/";
	public const string MUSIC_VOLUME_KEY = "music_volume";
	public const string SFX_VOLUME_KEY = "sfx_volume";
	private const int MAX_SOUND_SOURCES = 8;

	/// <summary>
	/// A sound to play: its clip and the delay, in seconds, before it starts.
	/// </summary>
	public class AudioMessage {
		public readonly AudioClip Clip;
		public readonly float Delay;

		public AudioMessage(AudioClip clip, float delay) {
			Clip = clip;
			Delay = delay;
		}
	}

	/// <summary>
	/// Keys of the clips the game ships, for GetRandomClipWithPrefix.
	/// </summary>
	[SerializeField] private List<string> clipKeys = new List<string>();

	private AudioSource musicSource;
	private readonly List<AudioSource> soundSources = new List<AudioSource>();
	private int nextSoundSource;
	private readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
	private string currentMusic;
	private bool settingsLoaded;
	private float musicVolume = 1f;
	private float sfxVolume = 1f;

	public float MusicVolume {
		get {
			LoadAudioSettings();
			return musicVolume;
		}
		set {
			LoadAudioSettings();
			musicVolume = Mathf.Clamp01(value);
			if (musicSource != null) {
				musicSource.volume = musicVolume;
			}
		}
	}

	public float SFXVolume {
		get {
			LoadAudioSettings();
			return sfxVolume;
		}
		set {
			LoadAudioSettings();
			sfxVolume = Mathf.Clamp01(value);
			foreach (AudioSource source in soundSources) {
				source.volume = sfxVolume;
			}
		}
	}

	public override void Startup() {
		LoadAudioSettings();
		_status = TManagerStatus.Started;
	}

	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}

	public void SaveAudioSettings() {
		PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, MusicVolume);
		PlayerPrefs.SetFloat(SFX_VOLUME_KEY, SFXVolume);
		PlayerPrefs.Save();
	}

	private void LoadAudioSettings() {
		if (settingsLoaded) {
			return;
		}
		settingsLoaded = true;
		musicVolume = Mathf.Clamp01(PlayerPrefs.GetFloat(MUSIC_VOLUME_KEY, 1f));
		sfxVolume = Mathf.Clamp01(PlayerPrefs.GetFloat(SFX_VOLUME_KEY, 1f));
	}

	/// <summary>
	/// Starts a track; the track already playing is left to run on.
	/// </summary>
	public void PlayMusic(string key, bool loop = true) {
		if (musicSource == null) {
			musicSource = NewSource();
		}
		if (key == currentMusic && musicSource.isPlaying) {
			return;
		}
		currentMusic = key;
		musicSource.Stop();
		musicSource.clip = LoadClip(key);
		musicSource.loop = loop;
		musicSource.volume = MusicVolume;
		if (musicSource.clip != null) {
			musicSource.Play();
		}
	}

	public void PlaySound(string key) {
		PlaySound(LoadClip(key), 0f);
	}

	public void PlaySound(string key, float delay) {
		PlaySound(LoadClip(key), delay);
	}

	/// <summary>
	/// Without overlap the sound is skipped while the same clip still plays, e.g. a counter
	/// ticking for several elements at once.
	/// </summary>
	public void PlaySound(string key, bool allowOverlap) {
		AudioClip clip = LoadClip(key);
		if (!allowOverlap && soundSources.Exists(s => s.clip == clip && s.isPlaying)) {
			return;
		}
		PlaySound(clip, 0f);
	}

	public void PlaySound(AudioClip clip) {
		PlaySound(clip, 0f);
	}

	public void PlaySound(AudioClip clip, float delay) {
		if (clip != null) {
			Play(new AudioMessage(clip, delay));
		}
	}

	/// <summary>
	/// One of the shipped clip keys starting with the prefix, picked at random; the prefix itself
	/// when none is known.
	/// </summary>
	public string GetRandomClipWithPrefix(string prefix) {
		List<string> keys = clipKeys.FindAll(k => k != null && k.StartsWith(prefix));
		return keys.Count > 0 ? keys[Random.Range(0, keys.Count)] : prefix;
	}

	private void Play(AudioMessage message) {
		AudioSource source = soundSources.Find(s => !s.isPlaying);
		if (source == null) {
			if (soundSources.Count < MAX_SOUND_SOURCES) {
				source = NewSource();
				soundSources.Add(source);
			} else {
				source = soundSources[nextSoundSource];
				nextSoundSource = (nextSoundSource + 1) % soundSources.Count;
			}
		}
		source.Stop();
		source.clip = message.Clip;
		source.loop = false;
		source.volume = SFXVolume;
		source.PlayDelayed(message.Delay);
	}

	private AudioSource NewSource() {
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		return source;
	}

	private AudioClip LoadClip(string key) {
		if (string.IsNullOrEmpty(key)) {
			return null;
		}
		AudioClip clip;
		if (!clips.TryGetValue(key, out clip) || clip == null) {
			clip = Resources.Load<AudioClip>(CLIP_FOLDER + key);
			if (clip == null) {
				Debug.LogWarning("AudioManager: no clip " + CLIP_FOLDER + key);
				return null;
			}
			clips[key] = clip;
		}
		return clip;
	}
}
