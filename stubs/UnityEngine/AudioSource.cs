// Stand-in for UnityEngine's AudioSource (engine audio): no sound card here, so Play prints what it plays; playback
// position and isPlaying follow AudioSettings.dspTime and the clip's length.
using System.Globalization;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		AudioClip playingClip;
		double startDsp;
		bool playing;
		float vol = 1f;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool bypassListenerEffects { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		/// <summary>Clamped to 0..1 like Unity's.</summary>
		public float volume
		{
			get { return vol; }
			set { vol = value < 0f ? 0f : (value > 1f ? 1f : value); }
		}

		/// <summary>True from Play until Stop, or until the clip has run out when not looping.</summary>
		public bool isPlaying
		{
			get
			{
				if(!playing || playingClip == null) return false;
				if(loop) return true;
				return Elapsed() < playingClip.length;
			}
		}

		/// <summary>The playback position in samples, wrapping on a looping clip.</summary>
		public int timeSamples
		{
			get
			{
				if(!isPlaying || playingClip.samples <= 0) return 0;
				long pos = (long)(Elapsed() * playingClip.frequency);
				return (int)(pos % playingClip.samples);
			}
		}

		double Elapsed() { return AudioSettings.dspTime - startDsp; }

		public void Play()
		{
			if(clip == null) return;
			if(!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			playingClip = clip;
			startDsp = AudioSettings.dspTime;
			playing = true;
			string line = "[audio] play " + clip.name + " vol=" + vol.ToString("0.###", CultureInfo.InvariantCulture);
			if(loop) line += " loop";
			if(outputAudioMixerGroup != null) line += " -> " + outputAudioMixerGroup.name;
			Debug.Log(line);
		}

		public void Stop()
		{
			if(isPlaying) Debug.Log("[audio] stop " + playingClip.name);
			playing = false;
		}

		/// <summary>Nothing is synthesised, so the spectrum is silence: every bin is zero.</summary>
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			if(samples == null) return;
			System.Array.Clear(samples, 0, samples.Length);
		}
	}

	public enum FFTWindow
	{
		BlackmanHarris = 5,
	}
}
