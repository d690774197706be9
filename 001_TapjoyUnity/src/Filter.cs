using System.Collections.Generic;

/// <summary>
/// The word filter as the server sends it: each listed word (lower case) and its replacement, the
/// list's update time, and whether it is newer than the time asked with.
/// </summary>
public class Filter
{
	public Dictionary<string, string> filter_list = new Dictionary<string, string>();
	public bool is_new;
	public string update_time;
}
