using UnityEngine;

/// <summary>
/// Full screen is for fullscreen specific elements, which generate noise. Such as slot machine with post-screen and overlayed elements around the borders of the screen 
/// </summary>
public class FullScreenUIFrame : UIFrame
{
    private GameObject mainCamera;
    private GameObject scene;

    public FullScreenUIFrame()
    {
        // Marks the frame as full screen for UIManager; the overrides only add logging.
        UIFrameType = Type.FULLSCREEN;
    }

    public override void Activate()
    {
        base.Activate();
        Debug.Log("FULLSCREEN -------->  Activated");
    }

    public override void Deactivate()
    {
        base.Deactivate();
        Debug.Log("FULLSCREEN -------->  Deactivated");
    }

    public override void Destroy()
    {
        base.Destroy();
        Debug.Log("FULLSCREEN -------->  Destroy");
    }
}
