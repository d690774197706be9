// Game server stand-in (the game's web server): an HttpListener on the loopback address that
// ConfigFile's setting (GAME_SERVER_URL) names, in this process. Each page the game calls is one
// handler in Pages, answering with JSON of the shape the game's reply classes read, built from the
// posted fields and what the server keeps in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

public static partial class GameServer
{
	/// <summary>The fields of one request (query string and form, files apart), and its address.</summary>
	public class Request
	{
		public string page;
		public Dictionary<string, string> fields = new Dictionary<string, string>();
		public Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

		public string this[string name] { get { string v; return fields.TryGetValue(name, out v) ? v : string.Empty; } }
	}

	// The pages, by their path under the server's address. A handler returns the reply's text, the
	// bytes of an image, or null for "not found".
	static readonly Dictionary<string, Func<Request, object>> Pages = new Dictionary<string, Func<Request, object>>(StringComparer.OrdinalIgnoreCase)
	{
		{ "sign_in.jsp", SignIn },
		{ "get_server_time.jsp", ServerTime },
		{ "upload_data.jsp", UploadData },
		{ "profile_info.jsp", ProfileInfo },
		{ "get_player_info.jsp", PlayerInfo },
		{ "get_player_config.jsp", PlayerConfig },
		{ "upload_avatar.jsp", UploadAvatar },
		{ "avatar.jsp", Avatar },
		{ "GetScore5", GetScore },
		{ "get_daily_xp.jsp", DailyXp },
		{ "inapp/get_rewards.jsp", GetRewards },
		{ "inapp/claim_rewards.jsp", ClaimRewards },
		{ "info/heart_beat.jsp", HeartBeat },
		{ "info/on_ramadan.jsp", OnRamadan },
		{ "inapp/get_schedule_event.jsp", ScheduleEvents },
		{ "inapp/get_token.jsp", GetToken },
		{ "DubaiDriftReview/add_report.jsp", AddReport },
		{ "DubaiDriftReview/post_review.jsp", PostReview },
		{ "DubaiDriftReview/get_word_filter.jsp", WordFilter },
	};

	static readonly object sync = new object();
	static HttpListener listener;

	/// <summary>The address served (it ends with a slash), null while stopped.</summary>
	public static string Url { get; private set; }

	/// <summary>The pages called so far, in order.</summary>
	public static readonly List<string> Log = new List<string>();

	/// <summary>
	/// Serves at url (http://127.0.0.1:PORT/...) unless already serving; false when the address
	/// can't be had (the game then finds the server unreachable).
	/// </summary>
	public static bool Start(string url)
	{
		lock (sync)
		{
			if (listener != null)
				return Url == url;
			var l = new HttpListener();
			l.Prefixes.Add(url);
			try { l.Start(); }
			catch (Exception e)
			{
				Console.Error.WriteLine("game server: can't serve " + url + ": " + e.Message);
				return false;
			}
			listener = l;
			AddInboxPages();
			AddClubPages();
			Url = url;
			new Thread(Serve) { IsBackground = true, Name = "GameServer" }.Start();
			return true;
		}
	}

	/// <summary>Forgets every player, score, report and event.</summary>
	public static void Reset()
	{
		lock (sync)
		{
			players.Clear();
			events.Clear();
			Log.Clear();
			nextRewardId = 1;
			HeartbeatRefresh = 60;
			ResetInbox();
			ResetClubs();
			ResetWordFilter();
		}
	}

	static void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			ThreadPool.QueueUserWorkItem(_ => Answer(context));
		}
	}

	static void Answer(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		try
		{
			Request request = Read(context.Request);
			Func<Request, object> page;
			object reply = null;
			lock (sync)
			{
				Log.Add(request.page);
				if (Pages.TryGetValue(request.page, out page))
					reply = page(request);
			}
			byte[] body;
			if (reply == null)
			{
				response.StatusCode = 404;
				body = Encoding.UTF8.GetBytes("not found: " + request.page);
			}
			else if (reply is byte[])
			{
				response.ContentType = "image/png";
				body = (byte[])reply;
			}
			else
			{
				response.ContentType = "text/plain; charset=utf-8";
				body = Encoding.UTF8.GetBytes((string)reply);
			}
			response.OutputStream.Write(body, 0, body.Length);
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("game server: " + e);
			response.StatusCode = 500;
		}
		finally
		{
			try { response.Close(); } catch (Exception) { }
		}
	}

	static Request Read(HttpListenerRequest http)
	{
		var request = new Request();
		string basePath = new Uri(Url).AbsolutePath;
		string path = http.Url.AbsolutePath;
		request.page = (path.StartsWith(basePath) ? path.Substring(basePath.Length) : path).TrimStart('/');
		AddFields(request, http.Url.Query.TrimStart('?'));
		if (!http.HasEntityBody)
			return request;
		byte[] body;
		using (var memory = new MemoryStream())
		{
			http.InputStream.CopyTo(memory);
			body = memory.ToArray();
		}
		string type = http.ContentType ?? string.Empty;
		int boundary = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
		if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && boundary >= 0)
			ReadMultipart(request, body, "--" + type.Substring(boundary + 9).Trim('"'));
		else
			AddFields(request, Encoding.UTF8.GetString(body));
		return request;
	}

	static void AddFields(Request request, string encoded)
	{
		foreach (string pair in encoded.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
			request.fields[name] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
	}

	// Each part: headers naming the field (and a file name for a file), a blank line, the content.
	static void ReadMultipart(Request request, byte[] body, string boundary)
	{
		byte[] marker = Encoding.UTF8.GetBytes(boundary);
		int at = IndexOf(body, marker, 0);
		while (at >= 0)
		{
			int start = at + marker.Length + 2;
			int next = IndexOf(body, marker, start);
			if (next < 0 || start >= body.Length)
				break;
			int headersEnd = IndexOf(body, Encoding.UTF8.GetBytes("\r\n\r\n"), start);
			string headers = Encoding.UTF8.GetString(body, start, headersEnd - start);
			int contentStart = headersEnd + 4;
			byte[] content = body.Skip(contentStart).Take(next - 2 - contentStart).ToArray();
			string name = HeaderValue(headers, "name");
			if (headers.Contains("filename="))
				request.files[name] = content;
			else
				request.fields[name] = Encoding.UTF8.GetString(content);
			at = next;
		}
	}

	// A header parameter, quoted or not: name="data" or name=data.
	static string HeaderValue(string headers, string key)
	{
		int i = headers.IndexOf(" " + key + "=", StringComparison.Ordinal);
		if (i < 0) return string.Empty;
		i += key.Length + 2;
		if (i < headers.Length && headers[i] == '"')
			return headers.Substring(i + 1, headers.IndexOf('"', i + 1) - i - 1);
		int end = headers.IndexOfAny(new[] { ';', '\r', '\n' }, i);
		return (end < 0 ? headers.Substring(i) : headers.Substring(i, end - i)).Trim();
	}

	static int IndexOf(byte[] data, byte[] part, int from)
	{
		for (int i = from; i <= data.Length - part.Length; i++)
		{
			int j = 0;
			while (j < part.Length && data[i + j] == part[j]) j++;
			if (j == part.Length) return i;
		}
		return -1;
	}

	static string Json(object value)
	{
		return JsonSerializer.Serialize(value);
	}

	static long Now()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}

	static object ServerTime(Request request)
	{
		return Json(new { error = string.Empty, time = Now() });
	}
}
