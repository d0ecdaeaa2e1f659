/*
 * Static wrappers send busy, text and confirm messages to one shared helper frame. The frame is
 * loaded on first use and forgotten once it is destroyed, so the next call loads a new one.
 */
using System;
using UnityEngine;

public class Helper
{
    private static FrameHelper instance;

    public Helper() { }

    private static FrameHelper Instance {
        get {
            // Subscribing to Destroyed here lets the cached reference be cleared when the frame
            // goes away.
            if (instance == null)
            {
                instance = UIManager.GetInstance().LoadFrameHelper();
                instance.Destroyed += OnFrameDestroyed;
            }

            return instance;
        }
    }

    public static void ShowBusy(string text)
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

    public static void ShowConfirm(string title, string description, string btnYesText, string btnNoText, Action<bool> callback)
    {
        Instance.ShowConfirm(title, description, btnYesText, btnNoText, callback);
    }

    public static void Close()
    {
        // Does nothing when no frame is loaded, so closing never creates one.
        if (instance != null)
        {
            instance.Close();
        }
    }

    private static void OnFrameDestroyed(UIFrame f)
    {
        instance.Destroyed -= OnFrameDestroyed;
        instance = null;
    }
}
