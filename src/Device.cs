/*
 * Gives lazy, shared access to a single DeviceDetails record holding device type, OS and screen
 * size. Fullscreen is not stored: it reads Unity's Screen state each time it is accessed.
 */
using UnityEngine;

public class DeviceDetails
{
	public DevicesTypes type;
	public DeviceOS os;
	public int ScreenW;
	public int ScreenH;

	public DeviceDetails ()
	{
		
	}

	public bool Fullscreen{get{return Screen.fullScreen;}}
}

public static class Device
{
	private static DeviceDetails _details;

	public static DeviceDetails details {
		get{ 
			
			if(_details == null)
			{
				_details = new DeviceDetails();
			}
			
			return _details;
		}
	}
}
