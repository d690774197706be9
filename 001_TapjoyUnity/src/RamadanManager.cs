/*
 * Asks two servers whether Ramadan mode is on and which scheduled events are running, stores both
 * in PlayerPrefs and reapplies every RamadanEnabled rule. Start posts the bundle identifier, keeps
 * the previously stored flag if the request fails, then runs GetEvents, which saves the names of
 * the events active now as JSON. Update reapplies once at startup and again each time the Ramadan
 * field changes; each loaded level triggers a reapply too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using P31RestKit;
using UnityEngine;

public class RamadanManager : MonoBehaviour
{
	public class EventInfo
	{
		public string Name;
	}
	
	class EventData
	{	
		public List<EventInfo> Events = new List<EventInfo>();
	}
	
	/// <summary>
	/// Reads the saved list on every call; when nothing is saved, it parses an empty EventData and
	/// returns false.
	/// </summary>
	public static bool HasEvent(string name)
	{
		EventData data = JsonMapper.ToObject<EventData>(PlayerPrefs.GetString("Ramadan_EventData", JsonMapper.ToJson(new EventData())));
		return data.Events.Exists(e=>e.Name == name);
	}

    public bool Ramadan;
    /// <summary>
    /// The value Update last applied, kept so it can notice when Ramadan changes.
    /// </summary>
    private bool ramadan_;
	
	public List<RamadanEnabled> Enable = new List<RamadanEnabled>();
	
	public List<RamadanEnabled> Disable = new List<RamadanEnabled>();
	
	private bool once_ = true;

    IEnumerator Start()
    {
		int ramadan = PlayerPrefs.GetInt("Ramadan", 0);
		WWWForm form = new WWWForm();
		form.AddField("bundle", GameConfig.bundleIdentifier);
		WWW www = new WWW(ConfigFile.InformationServer + "on_ramadan.jsp", form);
		yield return www;
		// On a request error the flag keeps its stored value, which defaults to 0.
		if(www.error == null)
		{
			if(www.text.Trim()=="true")
			{
				ramadan = 1;
			}
			else
			{
				ramadan = 0;
			}
		}
		
		PlayerPrefs.SetInt("Ramadan", ramadan);
        Ramadan = ramadan != 0;
		// Events are fetched only after the flag has been saved.
		yield return StartCoroutine(GetEvents());
    }
	
	IEnumerator GetEvents()
	{
		WWWForm form = new WWWForm();
		form.AddField("bundle", GameConfig.bundleIdentifier);
		WWW www = new WWW(ConfigFile.InAppVerificationServer + "get_schedule_event.jsp", form);
		yield return www;
		if(www.error == null)
		{
			JsonData jData = JsonMapper.ToObject(www.text);
			if(jData.IsObject)
			{
				try
				{
					// A string Error field means the server refused, and it is only logged; a
					// missing or non-string field throws and sends control to the events branch.
					string err = (string)jData["Error"];
					Debug.LogError(err);
				}
				catch
				{
					try
					{
						JsonData events = jData["Events"];
						if(events.IsArray)
						{
							EventData eventData = new EventData();
							DateTime now = DateTime.Now;
							for(int i=0; i<events.Count; i++)
							{
								JsonData eventObj = events[i];
								string eventName = (string)eventObj["name"];
								bool enabled = (bool)eventObj["enable"];
								JsonData time = eventObj["time"];
								int timeRepeat = (int)time["repeat"];
								long startTime = long.Parse((string)time["start_time"]);
								long duration = long.Parse((string)time["duration"]);
								
								// start_time is in milliseconds from the epoch built here, and
								// each millisecond is 10,000 ticks, so 1,500 ms becomes 15,000,000
								// ticks.
								DateTime startDate = new DateTime(1970, 1, 1).AddTicks(startTime*10000);
								TimeSpan dur = TimeSpan.FromMilliseconds(duration);
								
								int eventYear = startDate.Year;
								int eventMonth = startDate.Month;
								int eventDay = startDate.Day;
								
								int eventHour = startDate.Hour;
								int eventMinutes = startDate.Minute;
								int eventSeconds = startDate.Second;
								
								// Repeating events move their start to the current year or month,
								// on the month's last day when it is shorter than the event's day
								// (the 31st in a short month, the 29th of February).
								if(timeRepeat == 4) { // annually
									startDate = new DateTime(now.Year, eventMonth, Math.Min(eventDay, DateTime.DaysInMonth(now.Year, eventMonth)), eventHour, eventMinutes, eventSeconds);
								}else if(timeRepeat == 3) { // monthly
									startDate = new DateTime(now.Year, now.Month, Math.Min(eventDay, DateTime.DaysInMonth(now.Year, now.Month)), eventHour, eventMinutes, eventSeconds);
								}else if(timeRepeat == 2) { // weekly
									// Moves on by whole weeks to the last start not after now.
									startDate = startDate.AddDays(Math.Max(0, Math.Floor((now - startDate).TotalDays / 7)) * 7);
								}
								
								
								// An event counts only while it is enabled and now lies after its
								// start by less than its duration; for example, a start 2 hours
								// ago with a 3-hour duration passes.
								if((now - startDate)<dur && now > startDate && enabled)
								{
									eventData.Events.Add(new EventInfo{
										Name = eventName,
									});
								}
								// Logs every event in the reply, active or not.
								Debug.Log("Found Event: " + eventName);							
							}
							// Replaces the saved list, so expired events drop out; if parsing
							// throws earlier, the old list stays.
							PlayerPrefs.SetString("Ramadan_EventData", JsonMapper.ToJson(eventData));
						}
					}
					catch(System.Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}
	}

    private void Update()
    {
        if (ramadan_ != Ramadan)
        {
            ramadan_ = Ramadan;
            once_ = true;
        }
		// once_ starts true, so Apply runs on the first frame even if Ramadan never changes.
		if(once_)
		{
			once_ = false;
			Apply();
		}
    }
	
	void OnLevelWasLoaded()
	{
		// Reapplies after each load so the rules of the new scene's objects take effect.
		Apply();
	}
	
	void Apply()
	{
		foreach(var item in RamadanEnabled.All)
		{
			// Keys are instance IDs: the entry with key 1 and every entry with ApplyTo targets is
			// refreshed and caches its Animation component.
			if(item.Key == 1)
			{
				item.Value.eventAnimation = item.Value.GetComponent<Animation>();
				item.Value.StartEventLogic();
			}else if(item.Value.ApplyTo.Count>0){
				item.Value.eventAnimation = item.Value.GetComponent<Animation>();
				item.Value.StartEventLogic();
			}
		}
		
		// Both lists are handled the same way; what each item does depends on its own Enable
		// field.
		foreach(var item in Enable)
		{
			item.eventAnimation = item.GetComponent<Animation>();
			item.StartEventLogic();
		}
		
		foreach(var item in Disable)
		{
			item.eventAnimation = item.GetComponent<Animation>();
			item.StartEventLogic();
		}
	}
}
