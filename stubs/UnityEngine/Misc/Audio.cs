// Stand-in for Unity's AudioClip and AudioSource (engine not available here). No sound is made: a source
// keeps its settings and whether it plays. A clip with a length stops playing once that much unscaled time
// has passed (unless it loops); a clip without a length (a blank one) plays until Stop.
namespace UnityEngine {
	public sealed class AudioClip : Object {
		internal AudioClip() {
			name = "";
		}

		public float length { get; private set; }
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip {
				name = name,
				samples = lengthSamples,
				channels = channels,
				frequency = frequency,
				length = frequency > 0 ? lengthSamples / (float)frequency : 0f
			};
		}
	}

	public class AudioSource : Behaviour {
		bool playing;
		bool paused;
		float startedAt;
		float pausedTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public int priority { get; set; } = 128;

		public bool isPlaying {
			get {
				if (!playing || paused) return false;
				if (loop || clip == null || clip.length <= 0f) return true;
				if (Elapsed() < clip.length) return true;
				playing = false;
				return false;
			}
		}

		public float time {
			get {
				if (!playing) return 0f;
				float t = paused ? pausedTime : Elapsed();
				if (loop && clip != null && clip.length > 0f) t %= clip.length;
				return Mathf.Max(0f, t);
			}
			set {
				if (paused) pausedTime = value;
				else startedAt = Time.unscaledTime - value;
			}
		}

		float Elapsed() {
			return Time.unscaledTime - startedAt;
		}

		public void Play() {
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay) {
			playing = true;
			paused = false;
			startedAt = Time.unscaledTime + delay;
		}

		public void PlayOneShot(AudioClip clip) {
		}

		public void PlayOneShot(AudioClip clip, float volumeScale) {
		}

		public void Stop() {
			playing = false;
			paused = false;
		}

		public void Pause() {
			if (!playing || paused) return;
			pausedTime = Elapsed();
			paused = true;
		}

		public void UnPause() {
			if (!paused) return;
			paused = false;
			startedAt = Time.unscaledTime - pausedTime;
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {
		}
	}
}
