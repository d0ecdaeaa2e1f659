/*
 * When constructed, records twice the main camera's orthographic size, which is the view's full
 * height in world units, and the screen's width-to-height ratio.
 */
using UnityEngine;

#pragma warning disable
public class LayoutCharCreateWeb : Layout
{
    private float orthoSize;
    private float ratio;
    private GameObject TopPanel;
    private GameObject BottomPanel;
    private GameObject btnLeft;
    private GameObject btnRight;
    private Avatar Player;

    public LayoutCharCreateWeb()
    {
        orthoSize = Camera.main.orthographicSize * 2f;
        ratio = (float)Screen.width / (float)Screen.height;
    }
    void Start()
    {

    }

    void Update()
    {
       
    }
}
