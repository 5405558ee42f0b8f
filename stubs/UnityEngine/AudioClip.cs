// Stand-in for UnityEngine's AudioClip (engine audio asset): a named buffer of samples with its length, channels and
// rate; SetData writes into it, wrapping round the end as Unity does.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		float[] data = new float[0];

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		/// <summary>Seconds; 0 for a clip with no samples or no rate.</summary>
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			var clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples < 0 ? 0 : lengthSamples;
			clip.channels = channels < 1 ? 1 : channels;
			clip.frequency = frequency;
			clip.data = new float[clip.samples * clip.channels];
			return clip;
		}

		/// <summary>Writes interleaved samples from offsetSamples on; past the end it continues from the start.</summary>
		public bool SetData(float[] data, int offsetSamples)
		{
			if(data == null || this.data.Length == 0) return false;
			int start = (int)(((long)offsetSamples * channels) % this.data.Length);
			if(start < 0) start += this.data.Length;
			for(int i = 0; i < data.Length; i++)
				this.data[(start + i) % this.data.Length] = data[i];
			return true;
		}
	}
}
