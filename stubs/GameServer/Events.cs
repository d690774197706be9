// Game server stand-in: the scheduled events (a name, on or off, a start, a length, a repeat) that
// get_schedule_event.jsp lists and on_ramadan.jsp tells about ("Ramadan").
using System;
using System.Collections.Generic;
using System.Linq;

public static partial class GameServer
{
	class ScheduledEvent
	{
		public string name;
		public bool enable;
		public int repeat;
		public long start, duration;
	}

	static readonly List<ScheduledEvent> events = new List<ScheduledEvent>();

	/// <summary>
	/// Schedules an event from start (UTC) for duration; repeat as the game reads it (0 once,
	/// 2 weekly, 3 monthly, 4 annually).
	/// </summary>
	public static void ScheduleEvent(string name, bool enable, DateTime start, TimeSpan duration, int repeat = 0)
	{
		lock (sync)
			events.Add(new ScheduledEvent { name = name, enable = enable, repeat = repeat, start = new DateTimeOffset(DateTime.SpecifyKind(start, DateTimeKind.Utc)).ToUnixTimeMilliseconds(), duration = (long)duration.TotalMilliseconds });
	}

	static object ScheduleEvents(Request request)
	{
		return Json(new
		{
			Events = events.Select(e => new
			{
				name = e.name,
				enable = e.enable,
				time = new { repeat = e.repeat, start_time = e.start.ToString(), duration = e.duration.ToString() },
			}).ToArray(),
		});
	}

	// "true" while an enabled event named Ramadan runs.
	static object OnRamadan(Request request)
	{
		long now = Now();
		return events.Any(e => e.name == "Ramadan" && e.enable && e.start <= now && now < e.start + e.duration) ? "true" : "false";
	}
}
