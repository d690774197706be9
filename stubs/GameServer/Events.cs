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
		DateTime now = DateTime.UtcNow;
		return events.Any(e => e.name == "Ramadan" && e.enable && Start(e, now) <= now && now < Start(e, now).AddMilliseconds(e.duration)) ? "true" : "false";
	}

	// The start of the event's current round, as RamadanManager moves it: a yearly event to this
	// year, a monthly one to this month (each on the month's last day when it is shorter), a weekly
	// one by whole weeks on to the last start not after now.
	static DateTime Start(ScheduledEvent e, DateTime now)
	{
		DateTime s = DateTimeOffset.FromUnixTimeMilliseconds(e.start).UtcDateTime;
		if (e.repeat == 4)
			return new DateTime(now.Year, s.Month, Math.Min(s.Day, DateTime.DaysInMonth(now.Year, s.Month)), s.Hour, s.Minute, s.Second);
		if (e.repeat == 3)
			return new DateTime(now.Year, now.Month, Math.Min(s.Day, DateTime.DaysInMonth(now.Year, now.Month)), s.Hour, s.Minute, s.Second);
		return e.repeat == 2 ? s.AddDays(Math.Max(0, Math.Floor((now - s).TotalDays / 7)) * 7) : s;
	}
}
