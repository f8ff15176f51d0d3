// Stand-in for the Unity engine (web: WWW): a URL "scheme://host/path" reads the file <UNITY_WWW_ROOT>/<host>/<path>; no setting or no file fails as an offline device would. Never a network call.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>A download that is done on the frame after the one it started in; yield it in a coroutine to wait.</summary>
	public class WWW : CustomYieldInstruction
	{
		public const string OfflineError = "Cannot resolve destination host";

		public readonly string url;
		readonly int startFrame;
		bool finished;
		byte[] data;
		string failure;

		public WWW(string url)
		{
			this.url = url;
			startFrame = Time.frameCount;
		}


		public bool isDone { get { Finish(); return finished; } }
		public string error { get { Finish(); return failure; } }
		public byte[] bytes { get { Finish(); return data ?? new byte[0]; } }

		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		void Finish()
		{
			if (finished || Time.frameCount == startFrame)
				return;
			finished = true;
			string root = Environment.GetEnvironmentVariable("UNITY_WWW_ROOT");
			string path = LocalPath(root, url);
			if (path == null || !File.Exists(path))
			{
				failure = OfflineError;
				return;
			}
			data = File.ReadAllBytes(path);
		}

		/// <summary>The file a URL maps to under root (query and fragment dropped), or null.</summary>
		internal static string LocalPath(string root, string url)
		{
			if (string.IsNullOrEmpty(root) || string.IsNullOrEmpty(url))
				return null;
			int scheme = url.IndexOf("://", StringComparison.Ordinal);
			string rest = scheme < 0 ? url : url.Substring(scheme + 3);
			int cut = rest.IndexOfAny(new[] { '?', '#' });
			if (cut >= 0)
				rest = rest.Substring(0, cut);
			string[] parts = Uri.UnescapeDataString(rest).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			return parts.Length == 0 ? null : Path.Combine(root, Path.Combine(parts));
		}

		public override bool keepWaiting { get { return !isDone; } }
	}
}
