// Game server stand-in: the chat's word filter (each listed word, lower case, and its replacement)
// and the time it last changed, which get_word_filter.jsp sends to a game whose copy is older.
using System;
using System.Collections.Generic;
using System.Globalization;

public static partial class GameServer
{
	// The list the server starts with.
	static readonly Dictionary<string, string> defaultWords = new Dictionary<string, string> { { "idiot", "*****" }, { "stupid", "******" } };
	static readonly Dictionary<string, string> words = new Dictionary<string, string>(defaultWords);
	static long wordsTime = Now();

	static void ResetWordFilter()
	{
		SetWordFilter(defaultWords);
	}

	/// <summary>Replaces the word filter; it counts as changed now.</summary>
	public static void SetWordFilter(Dictionary<string, string> filter)
	{
		lock (sync)
		{
			words.Clear();
			foreach (var pair in filter)
				words[pair.Key.ToLowerInvariant()] = pair.Value;
			wordsTime = Math.Max(Now(), wordsTime + 1);
		}
	}

	// The list, when it changed after the time posted (milliseconds; "0" asks for it anyway).
	static object WordFilter(Request request)
	{
		long time;
		long.TryParse(request["time"], NumberStyles.Integer, CultureInfo.InvariantCulture, out time);
		bool isNew = time < wordsTime;
		return Json(new
		{
			filter_list = isNew ? words : new Dictionary<string, string>(),
			is_new = isNew,
			update_time = wordsTime.ToString(CultureInfo.InvariantCulture),
		});
	}
}
