// Stand-in for the Unity engine: WWW (real HTTP through HttpClient on a background task) and WWWForm (Unity's
// multipart/form-data layout, byte for byte as the callers expect it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All });

		volatile bool done;
		byte[] result = new byte[0];
		string failure;
		readonly System.Threading.CancellationTokenSource cancel = new System.Threading.CancellationTokenSource();

		public string url { get; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		// A POST when postData is given, else a GET.
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Fetch(postData, headers));
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
					request.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (var h in headers)
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				using (var response = await client.SendAsync(request, cancel.Token))
				{
					result = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}

		// Cancels a request still running.
		public void Dispose() { cancel.Cancel(); }

		public bool isDone { get { return done; } }
		// Null on success.
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done ? result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}
	}

	public class WWWForm
	{
		readonly List<(string name, byte[] data, string file, string type)> parts = new List<(string, byte[], string, string)>();
		readonly string boundary = Guid.NewGuid().ToString("N");

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			parts.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "multipart/form-data; boundary=\"" + boundary + "\"" } }; }
		}

		// Each part: boundary line, Content-Type line, then Content-disposition line (lower-case d, as Unity writes it).
		public byte[] data
		{
			get
			{
				var s = new MemoryStream();
				void Put(string text) { var b = Encoding.UTF8.GetBytes(text); s.Write(b, 0, b.Length); }
				foreach (var p in parts)
				{
					Put("--" + boundary + "\r\nContent-Type: " + p.type + "\r\nContent-disposition: form-data; name=\"" + p.name + "\"");
					if (p.file != null)
						Put("; filename=\"" + p.file + "\"");
					Put("\r\n\r\n");
					s.Write(p.data, 0, p.data.Length);
					Put("\r\n");
				}
				Put("--" + boundary + "--\r\n");
				return s.ToArray();
			}
		}
	}
}
