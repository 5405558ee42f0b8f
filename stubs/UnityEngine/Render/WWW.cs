// Stand-in for UnityEngine's WWW (legacy download, yielded on in a coroutine). There is no network here: local files
// (file:// URLs or plain paths) are read; anything else ends at once with Unity's "cannot connect" error.
using System;
using System.IO;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly byte[] data;
		Texture2D loaded;

		public string url { get; private set; }
		/// <summary>Null when the download worked.</summary>
		public string error { get; private set; }
		public override bool keepWaiting { get { return false; } }

		public WWW(string url)
		{
			this.url = url ?? "";
			string path = LocalPath(this.url);
			if(path == null)
			{
				error = "Cannot connect to destination host";
				return;
			}
			try
			{
				data = File.ReadAllBytes(path);
			}
			catch(Exception e)
			{
				error = e is FileNotFoundException || e is DirectoryNotFoundException ? "HTTP/1.1 404 Not Found" : e.Message;
			}
		}

		static string LocalPath(string url)
		{
			if(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				return Uri.UnescapeDataString(new Uri(url).LocalPath);
			if(url.Contains("://")) return null;
			return url.Length > 0 ? url : null;
		}

		/// <summary>The downloaded image as a texture (its size read from the JPEG data); a blank 8x8 one when it isn't an image.</summary>
		public Texture2D texture
		{
			get
			{
				if(loaded == null)
				{
					loaded = new Texture2D(2, 2);
					if(data == null || !loaded.LoadImage(data)) loaded.Resize(8, 8);
				}
				return loaded;
			}
		}

		public void Dispose() { }
	}
}
