/*
 * Static notification helpers that here only log that local notifications are unsupported, and a
 * FindAndKill that does nothing.
 */
using UnityEngine;

public class DeviceNotifications {

	public static string EnergyMessage = "Your energy has recharged!";

	 public static void AppNotify(string message, int seconds) {
		Debug.Log("IPhone Feature Only: Local Notifications are not supported by this platform");
	}

	  public static void  FindAndKill (string k)
    	{
    	}

}
