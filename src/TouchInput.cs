/*
 * Static helpers over Unity touch input for the first finger. isTouchDown caches its result for
 * each rendered frame. isTap starts a press on the first frame with tapCount above 0, recording
 * its time and position. It reports a tap when the finger is gone within 0.2 s, has moved at most
 * 50 px and is not inside a fixed screen rectangle. touches copies the first touch into a reused
 * iTouch that keeps its last values after release, so isTap can still read the position once the
 * finger lifts.
 */
using UnityEngine;

public class TouchInput : MonoBehaviour
{
    private static Vector3 lastMousePosition;
    private static int lastMousePositionFrameStamp;
    private static Vector2 delta;
    private static iTouch[] itouches;
    private static bool tap;
    private static bool tapPushTemp;
    private static float tapPushedStartTime;
    private static bool thisFrameTapResult;
    private static bool touchDown;
    private static bool thisFrameTouchDownResult;
    private static Vector2 startTapPosition;
    private static int lastFrame = -1;
    private static int touchLastFrame = -1;

    public static int touchCount
    {
        get
        {
            return Input.touchCount;
        }
    }

    public static bool isTouchDown()
    {
        // Repeat calls in the same rendered frame return the cached result.
        if (Time.renderedFrameCount == touchLastFrame)
            return thisFrameTouchDownResult;

        if (Input.touchCount > 0)
            touchDown = Input.GetTouch(0).phase == TouchPhase.Began;
        else
            touchDown = false;

        thisFrameTouchDownResult = touchDown;

        touchLastFrame = Time.renderedFrameCount;

        return touchDown;
    }

    public static bool isTouchUp()
    {
        bool result = false;

        if (Input.touchCount > 0)
            result = Input.GetTouch(0).phase == TouchPhase.Ended;

        return result;
    }

    public static bool isTap()
    {
        // Recomputed on every call, even when the cached result is returned below.
        tap = (touchCount > 0) && (touches[0].tapCount > 0);

        if (Time.renderedFrameCount == lastFrame)
            return thisFrameTapResult;

        // Start of a press: records time and position, and never reports a tap on this frame.
        if (tap && !tapPushTemp)
        {
            tapPushedStartTime = Time.realtimeSinceStartup;
            tapPushTemp = true;

            startTapPosition = touches[0].position;

            return false;
        }

        // A press starting at 10.00 s and released by 10.15 s qualifies; released at 10.25 s it
        // fails, and the pending press is cleared further down.
        if ((!tap) && (tapPushTemp) && (Time.realtimeSinceStartup < tapPushedStartTime + 0.2f))
        {
            //tap process

            if ((touches[0].position - startTapPosition).magnitude > 50)
            {
                // Moving more than 50 pixels counts as a drag, not a tap.
                return false;
            }

            // Taps inside the fixed rectangle tested by checkForGUI are rejected.
            if (checkForGUI(touches[0].position))
            {
                return false;
            }

            // Stamping the frame makes further calls this frame return true, and clearing the
            // press state prevents a second tap from the same press.
            lastFrame = Time.renderedFrameCount;
            tapPushTemp = false;

            thisFrameTapResult = true;

            return true;
        }

        if (!tap)
            tapPushTemp = false;

        thisFrameTapResult = false;

        return false;
    }

    static bool checkForGUI(Vector2 click_position)
    {
        // True when x is beyond 920 and y is between 300 and 530 pixels.
        if(click_position.x > 920f && click_position.y > 300f && click_position.y < 530f)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only affects calls in a frame already stamped by a tap or lock; those then return false.
    /// </summary>
    public static void resetTap()
    {
        thisFrameTapResult = false;
    }

    /// <summary>
    /// Marks the current frame as having no tap, so later isTap calls this frame return false.
    /// </summary>
    public static void lockThisFrameTap()
    {
        lastFrame = Time.renderedFrameCount;
        thisFrameTapResult = false;
    }

    public class iTouch
    {
        public iTouch(Vector2 _position, Vector2 _deltaPosition, int _tapCount)
        {
            position = _position;
            deltaPosition = _deltaPosition;
            tapCount = _tapCount;
        }

        public Vector2 position;
        public Vector2 deltaPosition;
        public int tapCount;
    }

    public static iTouch[] touches
    {
        get
        {
            // Created once as a single-element array and reused on every access.
            if (itouches == null)
            {
                itouches = new iTouch[1];
                itouches[0] = new iTouch(Vector3.zero, Vector2.zero, 0);
            }

            // With no active touch the previous values remain, so the last position stays readable
            // after release.
            if (Input.touchCount > 0)
            {
                itouches[0].position = Input.touches[0].position;
                itouches[0].deltaPosition = Input.touches[0].deltaPosition;
                itouches[0].tapCount = Input.touches[0].tapCount;
            }

            return itouches;
        }
    }
}
