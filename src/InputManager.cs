/*
 * Gives one API for a primary pointer. On handheld devices it reads the first touch, and elsewhere
 * it reads the left mouse button.
 */
using UnityEngine;

public static class InputManager {

    private static bool isTouch;

    static InputManager() {
        // isTouch is decided once, when the class is first used, and defaults to false on any
        // other device type.
        if (SystemInfo.deviceType == DeviceType.Handheld) {
            isTouch = true;
        }
    }

    public static int MultiTouch() {
        if (isTouch) {
            return Input.touches.Length;
        }
        else {
            // Returns -1 without touch input, so callers can tell "no touch support" apart from
            // zero touches.
            return -1;
        }
    }

    public static bool Down() {
        if (isTouch) {
            return Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Began;
        }
        else {
            return Input.GetMouseButtonDown(0);
        }
    }

    public static bool DownHold() {
        if (isTouch) {
            // True from Began through Moved and Stationary, and false once the first touch ends or
            // is canceled.
            return Input.touches.Length > 0 && Input.GetTouch(0).phase != TouchPhase.Canceled && Input.GetTouch(0).phase != TouchPhase.Ended;
        }
        else {
            return Input.GetMouseButton(0);
        }
    }

    public static bool Up() {
        if (isTouch) {
            return Input.touches.Length > 0 && (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled);
        }
        else {
            return Input.GetMouseButtonUp(0);
        }
    }

    public static Vector3 Position() {
        if (isTouch) {
            if (Input.touchCount > 0) {
                return Input.GetTouch(0).position;
            }
            else {
                // With touch input but no finger down it returns the origin, which is a valid
                // screen position, not a "no input" marker.
                return Vector3.zero;
            }
        }
        else {
            return Input.mousePosition;
        }
    }

}
