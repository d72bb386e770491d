/*
 * Catches screen input on a UI Image and turns it, each frame, into a touch state and then into
 * callbacks. OnMove is raised for one-finger drags; OnZoom and OnRotate for a two-finger pinch and
 * twist, or for one finger moving around the control panel; and OnSingleTouchUp for a short tap.
 * The state is static, so other code reads the pinch and turn values and swaps callbacks without
 * holding a reference. Frames where the pointer's height, as a fraction of the screen, is below
 * the bottom set by SetArea are skipped.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GlobalTouch : Image, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDragHandler
{
    /// <summary>
    /// SingleRotateAndZoom is entered only through SetCurrentState. While it holds, Update does not
    /// reclassify the touch count, and it falls back to None once there is not exactly one touch.
    /// </summary>
    static TouchAction CurrentTouchAction = TouchAction.None;

    public static Func<bool> OnRaycastResult;
    public static Action<float> OnZoom;
    public static Action<float> OnRotate;
    public static Action<Vector2> OnMove;
    public static Action OnSingleTouchUp;
    public static GlobalTouch Instance;
    public static Vector2 lastCenterPos;

    private static bool isEnable = true;
    /// <summary>
    /// Vector3.zero means there is no previous point, so the first move after a press or a release
    /// reports a zero delta.
    /// </summary>
    private static Vector3 lastPos = Vector3.zero;

    /// <summary>
    /// Seconds since the last pointer down, counted in Update. OnPointerUp compares this with
    /// touchTimeThreshold to recognise a tap.
    /// </summary>
    float duration;
    public static float touchTimeThreshold = .5f;

    static float m_Bottom;
    public static float turnAngleDelta, turnAngle;
    public static float pinchDistanceDelta, pinchDistance;

    public static void SetCurrentState (TouchAction newAction)
    {
        if (CurrentTouchAction != newAction) {
            Log.d (CurrentTouchAction.ToString () + " ==> " + newAction);
            CurrentTouchAction = newAction;
        }
    }

    protected override void Start ()
    {
        base.Start ();
        Instance = this;
    }

    /// <summary>
    /// Enabling also turns on multi-touch; disabling leaves that setting unchanged.
    /// </summary>
    public static void SetEnable (bool enable)
    {
        isEnable = enable;
        if (isEnable) {
            Input.multiTouchEnabled = true;
        }
    }

    const float pinchTurnRatio = Mathf.PI / 2;
    const float minTurnAngle = 0;
    const float pinchRatio = 0.01f;
    const float minPinchDistance = 0;

    void Update ()
    {
        // A delete on the control panel is consumed here and ends whatever gesture was running.
        if (ControlPanel.Instance.isDelete) {
            ControlPanel.Instance.isDelete = false;
            CurrentTouchAction = TouchAction.None;
        }
        if (!isEnable || Input.mousePosition.y / Screen.height < m_Bottom) {
            return;
        }
        Debug.Log ("Input.mousePosition.y / Screen.height" + Input.mousePosition.y / Screen.height);
        duration += Time.deltaTime;
        Log.d ("Touch count:" + Input.touchCount);
        if (CurrentTouchAction != TouchAction.SingleRotateAndZoom) {
            if (Input.touchCount == 2) {
                SetCurrentState (TouchAction.DoubleRotateAndZoom);
            } else if (Input.touchCount == 1 && CurrentTouchAction != TouchAction.SingleMove) {
                SetCurrentState (TouchAction.SingleMove);
                lastPos = Input.mousePosition;
            } else if (Input.touchCount == 1) {
                SetCurrentState (TouchAction.SingleMove);
            } else {
                SetCurrentState (TouchAction.None);
            }
        }
        Debug.Log (CurrentTouchAction);
        switch (CurrentTouchAction) {
        case TouchAction.None:
            break;
        case TouchAction.SingleMove:
            var delta = (Vector2)(lastPos == Vector3.zero ? Vector3.zero : (Input.mousePosition - lastPos));
            if (OnMove != null) {
                OnMove (delta);
            }

            lastPos = Input.mousePosition;
            break;
        case TouchAction.SingleRotateAndZoom:
            if (Input.touchCount == 1) {
                var touch = Input.touches [0];
                // The pivot is the panel's local position shifted by half the screen size, and the
                // pivot's own movement since the last frame is passed as its delta. One finger
                // thus acts as the second point of a pinch around the panel.
                var centerPos = (Vector2)(ControlPanel.Instance.transform.localPosition +
                                new Vector3 (Screen.width * 0.5f, Screen.height * 0.5f));
                var centerDelta = centerPos - lastCenterPos;
                if (touch.phase == TouchPhase.Moved) {
                    DoublePositionToRotateAndZoom (centerPos, touch.position, centerDelta, touch.deltaPosition);
                }
                Debug.Log (centerPos + "   " + centerDelta);
                lastCenterPos = centerPos;
                break;
            } else {
                SetCurrentState (TouchAction.None);
                break;
            }

        case TouchAction.DoubleMove:
            break;
        case TouchAction.DoubleRotateAndZoom:
            // Reads the first two touches, and applies the gesture only in frames where either of
            // them moved.
            var firstTouch = Input.touches [0];
            var secondTouch = Input.touches [1];
            if (firstTouch.phase == TouchPhase.Moved || secondTouch.phase == TouchPhase.Moved) {
                DoublePositionToRotateAndZoom (firstTouch.position, secondTouch.position, firstTouch.deltaPosition, secondTouch.deltaPosition);
            }
            break;
        }
    }

    public void OnPointerDown (PointerEventData eventData)
    {
        Log.d ("click panel down");
        duration = 0;
    }

    public static void SetArea (float bottom)
    {
        m_Bottom = bottom;
    }

    public void OnPointerUp (PointerEventData eventData)
    {
        Log.d ("click panel up");
        if (OnSingleTouchUp != null && duration <= touchTimeThreshold) {
            OnSingleTouchUp ();
        }
        lastPos = Vector3.zero;
    }

    public void OnPointerClick (PointerEventData eventData)
    {
    }

    public void OnDrag (PointerEventData eventData)
    {
    }

    /// <summary>
    /// Returns the direction from pos1 to pos2 in degrees counterclockwise from +x, from 0 to 360.
    /// Straight up gives 90, and straight down, where the cross product's z is positive, gives 270.
    /// </summary>
    static float Angle (Vector2 pos1, Vector2 pos2)
    {
        var from = (pos2 - pos1);
        var to = new Vector2 (1, 0);
        float result = Vector2.Angle (from, to);
        var cross = Vector3.Cross (from, to);
        if (cross.z > 0) {
            result = 360f - result;
        }
        return result;
    }

    /// <summary>
    /// Each point's previous position is its current one minus its delta, so both the distance
    /// change and the angle change are measured against the last frame. OnZoom and OnRotate are
    /// called without a null check, so both must be assigned before any rotate-and-zoom gesture.
    /// </summary>
    static void DoublePositionToRotateAndZoom (Vector2 pos1, Vector2 pos2, Vector2 deltaPos1, Vector2 deltaPos2)
    {
        // 先计算缩放参数
        pinchDistance = Vector2.Distance (pos1, pos2);
        float lastPinchDistance = Vector2.Distance (pos1 - deltaPos1, pos2 - deltaPos2);
        pinchDistanceDelta = pinchDistance - lastPinchDistance;
        if (Mathf.Abs (pinchDistanceDelta) > minPinchDistance) {
            // Fingers now 300 px apart that were 280 px apart give a delta of 20, which is scaled
            // to 0.2 for OnZoom. A zero change skips the call and clears both stored values.
            pinchDistanceDelta *= pinchRatio;
            OnZoom (pinchDistanceDelta);
        } else {
            pinchDistance = pinchDistanceDelta = 0;
        }


        //再计算旋转参数
        turnAngle = Angle (pos1, pos2);
        var lastTurnAngle = Angle (pos1 - deltaPos1, pos2 - deltaPos2);
        // DeltaAngle wraps to the shortest turn, so going from 350 to 10 degrees gives +20 rather
        // than -340; this is then scaled by π/2 to about 31.4.
        turnAngleDelta = Mathf.DeltaAngle (lastTurnAngle, turnAngle);
        if (Mathf.Abs (turnAngleDelta) > minTurnAngle) {
            turnAngleDelta *= pinchTurnRatio;
            OnRotate (turnAngleDelta);
        } else {
            turnAngle = turnAngleDelta = 0;
        }
    }
}

public enum TouchAction { None, SingleMove, SingleRotateAndZoom, DoubleMove, DoubleRotateAndZoom }
