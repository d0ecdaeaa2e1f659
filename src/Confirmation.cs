/*
 * Routes busy and text messages through one lazily loaded confirmation frame, and holds the
 * callbacks that hear its outcome. The frame is loaded on first use and forgotten once it is
 * destroyed, so a later call loads a fresh one.
 */
using UnityEngine;
using System;

public class Confirmation
{
	private static FrameConfirmation instance;
	
	private static FrameConfirmation Instance
	{
		get 
		{
			if ( instance == null ) 
			{
				instance = UIManager.GetInstance().LoadFrameConfirmation();
				instance.Destroyed += OnFrameDestroyed;
			}
			return instance;
		}
	}
	
	public static Action<bool> actionCallback
	{
		get;
		private set;
	}
	
	
	
	public static void setCallback(Action<bool> cb)
	{
		actionCallback += cb;
	}
	
	public static void removeCallback(Action<bool> cb)
	{
		actionCallback -= cb;
	}
	
	public static void showBusy(string text)
	{
		Instance.ShowBusy(text);
	}

	public static void ShowText(string text)
	{
		Instance.ShowText(text);
	}
	
	public static void ShowText(string title, string description)
    {
		Instance.ShowText(title, description);
	}
	
	public static void Close() {
		// Close reports false to every registered callback, then drops them all, so each fires at
		// most once per Close.
		if ( actionCallback != null ) {
			actionCallback(false);
		}
		actionCallback = null;
		
		if ( instance != null ) {
			instance.Close();
		}
	}
	
	private static void OnFrameDestroyed(UIFrame f) {
		actionCallback = null;
		instance.Destroyed -= OnFrameDestroyed;
		instance = null;
	}
}
