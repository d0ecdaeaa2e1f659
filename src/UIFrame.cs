/*
 * Base frame that shows and hides its wrapper and destroys itself on the device back button when
 * it is the current window and closable. On Destroy it also unsubscribes and raises Destroyed.
 */
using System;
using UnityEngine;

public class UIFrame : NGUIFrame
{
    public Type UIFrameType;
    public bool isClosable = true;

    public event Action<UIFrame> Destroyed;

    public UIFrame()
    {
        // Each frame subscribes when it is constructed; Destroy is where it unsubscribes.
        UIManager.GetInstance().onBackPressed += DeviceBack;
    }

    public virtual void Activate()
    {
        wrapper.SetActive(true);
        Refresh();
    }

    public virtual void Deactivate()
    {
        wrapper.SetActive(false);
    }

    protected virtual void OnDestroyed()
    {
        if (Destroyed != null)
            Destroyed(this);
    }

    protected virtual void DeviceBack()
    {
        if (UIManager.GetInstance().CurrentWindow == this && isClosable)
        {
            Destroy();
        }
    }

    public override void Destroy()
    {
        UIManager.GetInstance().onBackPressed -= DeviceBack;
        base.Destroy();
        UnityEngine.Object.Destroy(wrapper);
        // Destroyed is raised after the wrapper is removed, which lets listeners such as Helper
        // drop their reference.
        OnDestroyed();
        Resources.UnloadUnusedAssets();

        Debug.Log("A FRAME WAS DESTROYED ----> " + name);
    }

    public virtual void Refresh() { }

    //----------------------------------------------
    // Enumerations
    //----------------------------------------------
    public enum Type
    {
        PANEL,
        MODAL,
        WINDOW,
        FULLSCREEN
    }
}
