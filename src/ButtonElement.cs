/*
 * Registers up to five buttons in a shared static array, using each object's numeric name to pick
 * its slot. While a pointer is held down, Update fires onPress every frame and fires onLongPress
 * once after durationThreshold seconds. OnPointerDown stores the first touch and OnPointerUp
 * clears it. OnDrag compares that stored touch with the current first touch to set the GlobalTouch
 * state, and it does this only for the object named "3".
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class ButtonElement : Button, IDragHandler
{
    public bool isDrageable = true;

    //是否已经按下 
    private bool isPointerDown = false;
    //是否已经触发长按  
    private bool longPressTriggered = false;
    //长按表格了多长时间才被认为是长按 这个需要可调
    [Tooltip("How long must pointer be down on this object to trigger a long press")]
    public float durationThreshold = 1.0f;
    public static ButtonElement[] Buttons;
    private float timePressStarted; //手指按下的时间

    public UnityEvent onLongPress = new UnityEvent();
    public UnityEvent onPress = new UnityEvent();

    public static float RATIO = 1.25f;
    protected override void Awake()
    {
        base.Awake();
        // The array is recreated when it is missing or has the wrong length, and then each Awake
        // fills slot name minus one. For example, the name "3" goes to index 2. The name must
        // parse as an integer from 1 to 5.
        if (Buttons == null || Buttons.Length != 5)
        {
            Buttons = new ButtonElement[5];
        }
        Buttons[int.Parse(name) - 1] = this;
    }
    void Update()
    {
        //如果是按下状态，并且超出阈值，那么触发长按效果
        if (isPointerDown)
        {
            // This runs on every frame the pointer stays down, not once per press.
            onPress.Invoke();
            // longPressTriggered limits onLongPress to one call per press, and OnPointerDown
            // resets it. With a threshold of 1.0 and a press at time 2.0, the long press fires on
            // the first frame after 3.0.
            if (!longPressTriggered && Time.time - timePressStarted > durationThreshold)
            {
                longPressTriggered = true;
                onLongPress.Invoke();
            }
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        // The inspector value is replaced on every drag, so only the object named "3" acts on
        // drags.
        isDrageable = name == "3";
        if (isDrageable)
        {
            //第一个点需要触发旋转和缩放
            if(currentTouch != null && currentTouch.Touch.fingerId == Input.touches[0].fingerId)
            {
                GlobalTouch.SetCurrentState(TouchAction.SingleRotateAndZoom);
            }


            if (currentTouch == null)
            {
                GlobalTouch.SetCurrentState(TouchAction.None);
            }
        }
    }

    private TouchInfo currentTouch;
    public override void OnPointerDown(PointerEventData eventData)
    {
        // A touch is stored only when none is held, so later presses keep the first snapshot.
        // Touch is a struct, so the stored value does not update as the finger moves.
        if (currentTouch == null && Input.touchCount > 0)
        {
            currentTouch = new TouchInfo() { Touch = Input.GetTouch(0) };
        }
        isPointerDown = true;
        longPressTriggered = false;
        timePressStarted = Time.time;

    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        isPointerDown = false;
        // The stored touch is cleared only when exactly one touch is active at release.
        if (Input.touchCount == 1)
        {
            currentTouch = null;
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the button ends the press, which stops onPress and any pending long press, but
        // the stored touch is kept.
        isPointerDown = false;
    }


    class TouchInfo
    {
        public Touch Touch;
    }
}
