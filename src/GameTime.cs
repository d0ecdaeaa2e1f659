/*
 * Estimates server time from a server timestamp and the local realtime clock reading taken when
 * that timestamp was set.
 */
using System;
using UnityEngine;

public class GameTime
{
	private static DateTime serverTS;
	private static float clientTS;
	
	public GameTime ()
	{
		
	}
	
	public static void SetServerTS(DateTime ts)
	{
		serverTS = ts;
		
		clientTS = Time.realtimeSinceStartup;
	}
	
	public static DateTime CurrentTime
	{
		get
		{
			if (serverTS == default(DateTime))
				return DateTime.UtcNow;
			// Example: SetServerTS at realtime 10 s, read at 25 s, gives serverTS + 15 s.
			return serverTS.AddSeconds(Time.realtimeSinceStartup - clientTS);
		}
	}
}
