// Engine stand-in (UnityEngine): WWW and WWWForm over real HTTP, to loopback addresses only; a
// request to any other host fails at once and sends nothing. A file:// URL reads the local file
// at once. Ping pings the host of the PING_HOST setting, never the address the code names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();
		const string Boundary = "----WWWFormBoundary";

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { files.Add(Tuple.Create(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream")); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string> { { "Content-Type", files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + Boundary } };
			}
		}

		public byte[] data
		{
			get
			{
				if (files.Count == 0)
					return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
				var body = new List<byte>();
				foreach (var f in fields)
					body.AddRange(Encoding.UTF8.GetBytes("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n"));
				foreach (var f in files)
				{
					body.AddRange(Encoding.UTF8.GetBytes("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n"));
					body.AddRange(f.Item2);
					body.AddRange(Encoding.UTF8.GetBytes("\r\n"));
				}
				body.AddRange(Encoding.UTF8.GetBytes("--" + Boundary + "--\r\n"));
				return body.ToArray();
			}
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		readonly Task task;
		byte[] body = new byte[0];
		string failure;
		AssetBundle bundle;
		public string url { get; private set; }
		public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Uri uri;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				if (File.Exists(uri.LocalPath)) body = File.ReadAllBytes(uri.LocalPath);
				else failure = "Couldn't open file " + uri.LocalPath;
				return;
			}
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
			{
				failure = "Couldn't resolve url: " + url;
				return;
			}
			if (!uri.IsLoopback)
			{
				failure = "Cannot connect to destination host " + uri.Host + " (only this machine is reachable)";
				return;
			}
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
			string contentType = null;
			if (headers != null)
				foreach (var h in headers)
					if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
					else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
			}
			task = Send(request);
			EngineLoop.requests.Add(this);
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (var response = await client.SendAsync(request).ConfigureAwait(false))
				{
					body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					foreach (var h in response.Headers.Concat(response.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { failure = e.GetBaseException().Message; }
		}

		internal void Wait() { if (task != null) task.Wait(TimeSpan.FromSeconds(25)); }

		public bool isDone { get { return task == null || task.IsCompleted; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public AssetBundle assetBundle { get { return isDone && failure == null ? bundle ?? (bundle = new AssetBundle { name = url }) : null; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? body : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(1, 1);
				t.LoadImage(bytes);
				return t;
			}
		}
		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
		public void Dispose() { }
	}

	/// <summary>
	/// Pings the host of the PING_HOST setting (default this machine's loopback) in place of the
	/// address the code names, and reports the measured round trip in milliseconds. Where ICMP may
	/// not be sent (no root), the round trip is that of a TCP connection to the echo port, which the
	/// host answers or refuses. The first look at isDone waits for the answer (at most a second), so
	/// the frames of the virtual clock see it; an unanswered ping never completes.
	/// </summary>
	public sealed class Ping
	{
		const int Timeout = 1000;
		readonly Task<int> reply;

		public Ping(string address)
		{
			string host = Environment.GetEnvironmentVariable("PING_HOST") ?? "127.0.0.1";
			reply = Task.Run(() => Measure(host));
		}

		public bool isDone { get { return reply.Result >= 0; } }
		public int time { get { return reply.Result; } }
		public void DestroyPing() { }

		static int Measure(string host)
		{
			try
			{
				var answer = new System.Net.NetworkInformation.Ping().Send(host, Timeout);
				return answer.Status == IPStatus.Success ? (int)answer.RoundtripTime : -1;
			}
			// No ICMP without root here: the ping utility is missing or may not send.
			catch (Exception failed) when (failed is PingException || failed is PlatformNotSupportedException)
			{
				var clock = System.Diagnostics.Stopwatch.StartNew();
				using (var socket = new Socket(SocketType.Stream, ProtocolType.Tcp))
				{
					try
					{
						if (!socket.ConnectAsync(host, 7).Wait(Timeout)) return -1;
					}
					catch (AggregateException e) when ((e.InnerException as SocketException)?.SocketErrorCode == SocketError.ConnectionRefused) { }
					catch (AggregateException) { return -1; }
				}
				return (int)clock.ElapsedMilliseconds;
			}
		}
	}
}
