/*
 * Records named, time-stamped events under named timers for profiling. DebugTimers lazily keeps
 * one DebugTimer per name. Each timer's first event fixes its start time, and every event stores
 * the seconds since that start. dumpLogs prints the events in time order and empties the list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;
public class TimerEvent
{
	public string name;
	public float timeStamp;
	public TimerEvent(string name,float timeStamp)
	{
		this.name = name;
		this.timeStamp = timeStamp;
	}
}
static class DebugTimers
{
    static Dictionary<string, DebugTimer> timers;
	public static DebugTimer getTimer(string name)
	{
	    if(timers == null)
            timers = new Dictionary<string, DebugTimer>();
	    if (!timers.ContainsKey(name))
	    {
	        timers.Add(name, new DebugTimer(name));
	    }
        return timers[name];
	}
	public static void registerEvent(string timerName,string eventName)
	{
		DebugTimer timer = getTimer (timerName);
		timer.registerEvent (eventName);
	}
}
public class DebugTimer
{
	public List<TimerEvent> events;
	public string name;
	float firstTS;
	float duration;
	public DebugTimer(string name)
	{
		this.name = name;
	}

	public void registerEvent(string eventName)
	{
		if (events == null)
		{
			events = new List<TimerEvent> ();
			// The start is set only when the list is created; Clear in dumpLogs keeps the list, so
			// later events still count from the first-ever event.
			firstTS = Time.realtimeSinceStartup;
		}

		duration = Time.realtimeSinceStartup - firstTS;
		TimerEvent e = new TimerEvent (eventName, duration);
		events.Add (e);
	}


	public void dumpLogs()
	{
		StringBuilder sb = new StringBuilder ();
		sb.AppendLine("Logs For Timer "+name);
		List<TimerEvent> dt = events.OrderBy(p => p.timeStamp).ToList();
		int padding = 0;
		for (int i=0; i<dt.Count; i++)
		{
			if(dt[i].name.Length > padding)
				padding = dt[i].name.Length;
		}
		for (int i=0; i<dt.Count; i++)
		{

			var evt = dt[i];
			// Names are dot-padded to the longest one: with names 'a' and 'load', 'a' becomes
			// 'a...'; 1.5 seconds prints as 001.5000.
			sb.AppendLine(evt.name.PadRight(padding,'.')+":"+ String.Format("{0:000.0000}",evt.timeStamp)+" seconds from timer start");
		}

		Debug.Log ((object)sb.ToString());
		events.Clear();
	}
}
