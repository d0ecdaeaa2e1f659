/*
 * Takes over unqualified Debug calls from UnityEngine.Debug, since a global type wins name lookup
 * over types brought in by using directives. Log output appears only in debug builds, while errors
 * and warnings always pass through.
 */
using UnityEngine;
using System;

public static class Debug {
	
	public static void Log(object message)
	{
		if ( UnityEngine.Debug.isDebugBuild )
		{
			UnityEngine.Debug.Log(message);
		}
	}

	public static void Log(object message, UnityEngine.Object context)
	{
		if ( UnityEngine.Debug.isDebugBuild )
		{
			UnityEngine.Debug.Log(message, context);
		}
	}

	public static void LogError(object message)
	{
		UnityEngine.Debug.LogError(message);
	}

	public static void LogError(object message, UnityEngine.Object context)
	{
		UnityEngine.Debug.LogError(message, context);
	}

	public static void LogWarning(object message)
	{
		// ToString is called here, so a null message throws.
		UnityEngine.Debug.LogWarning(message.ToString());
	}

	public static void LogWarning(object message, UnityEngine.Object context)
	{
		UnityEngine.Debug.LogWarning(message.ToString(), context);
	}

	public static void Break()
	{

	}
	
	public static void DrawLine(Vector3 a, Vector3 b, Color c)
	{

	}

}
