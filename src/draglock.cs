/*
 * Drags the camera across the map. A MapClickThrough command records where the pointer ray first
 * hit, and during the drag each frame moves the camera by the gap between that point and the
 * current hit. Mouse up or exit ends the drag, and mouse down sends MapClick to the handler passed
 * to setCallback.
 */
using UnityEngine;

public class draglock : MonoBehaviour, ICommandHandler
{
    private Camera camera;
    bool hitting;
    private RaycastHit hit;
    private ICommandHandler callback;

    // Use this for initialization
    private void Start()
    {
        camera = Camera.main;
    }

    public void Handle(Command c)
    {
        switch (c.type)
        {
            case Commands.MapClickThrough:
                this.DragStart();
                break;
        }

    }

    // Update is called once per frame
    private void Update()
    {
        if (hitting)
        {
            RaycastHit temp;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (!Physics.Raycast(ray, out temp))
                return;
            Debug.Log(hit.point.x);

            // If the current ray hits nothing, the camera stays put this frame.
            Vector3 set = new Vector3(hit.point.x - temp.point.x, hit.point.y - temp.point.y, 0);
            // The start hit stays fixed, so the camera shifts by the full offset each frame; for
            // example a start x of 2 and a current x of 1.5 moves it 0.5 along its local x.
            this.camera.transform.Translate(set);
        }
    }

    public void setCallback(ICommandHandler callback)
    {
        this.callback = callback;
    }

    private void OnMouseUp()
    {
        hitting = false;
    }

    private void OnMouseExit()
    {
        hitting = false;
    }

    private void DragStart()
    {
        if (!hitting)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Physics.Raycast(ray, out hit);

            hitting = true;
        }
    }

    private void OnMouseDown()
    {
        Command c = new Command(Commands.MapClick, this);
        callback.Handle(c);
    }
}
