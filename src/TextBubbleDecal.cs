/*
 * A decal that carries an editable text field, placed over the rectangle given by its config, plus
 * a transparent back face that passes presses to the decal. Each frame, the field is turned so
 * that its text does not read mirrored when the decal is flipped, and the text is hidden while the
 * field is too small. A double click opens the field for editing.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextBubbleDecal : Decal
{
    public InputField InputScript;
    private static Vector3 RightSide = new Vector3 (1, 0, 0);
    private static Vector3 UpSide = new Vector3 (0, 1, 0);
    private static Vector3 currentRightSide, currentUp;
    private static float MinThreshold = 15;
    public RectTransform InputRectTransform;

    public override void Initialize ()
    {
        base.Initialize ();
        InputScript = Instantiate (Resources.Load<GameObject> ("InputField")).GetComponent<InputField> ();
        InputRectTransform = InputScript.GetComponent<RectTransform> ();
        InputScript.transform.SetParent (transform);
        InputScript.transform.localScale = Vector3.one;
        // Config y is measured from the top while anchors count from the bottom, hence the 1
        // minus. For example, pos_rate_y 0.2 with size_rate_h 0.3 gives anchors from 0.5 to 0.8.
        InputRectTransform.anchorMin = new Vector2 (decalInfo.text_field.pos_rate_x,
            1 - decalInfo.text_field.pos_rate_y - decalInfo.text_field.size_rate_h);
        InputRectTransform.anchorMax = new Vector2 (decalInfo.text_field.pos_rate_x + decalInfo.text_field.size_rate_w,
            1 - decalInfo.text_field.pos_rate_y);
        // Zero offsets make the field fill its anchor rectangle exactly.
        InputRectTransform.offsetMax = Vector2.zero;
        InputRectTransform.offsetMin = Vector2.zero;
        // After editing, the text stops taking raycasts, so taps on it no longer reach the field;
        // the double-click handler turns this back on.
        InputScript.onEndEdit.AddListener (text => {
            Log.d ("SSSF:" + text);
            InputScript.textComponent.raycastTarget = false;
        });
        InputScript.text = string.Empty;

        var backSide = new GameObject ("backSide").AddComponent<Image> ();
        var script = backSide.gameObject.AddComponent<BackSideTextBubbleDecal> ();
        backSide.rectTransform.SetParent (rectTransform);
        backSide.rectTransform.localScale = Vector3.one;
        backSide.rectTransform.anchorMax = Vector2.one;
        backSide.rectTransform.anchorMin = Vector2.zero;
        backSide.rectTransform.offsetMin = Vector2.zero;
        backSide.rectTransform.offsetMax = Vector2.zero;
        // The back face covers the whole decal but is turned 180 degrees about x, and its pointer
        // down and up events are routed to this decal's handlers.
        backSide.rectTransform.localRotation = Quaternion.Euler (180, 0, 0);
        backSide.color = new Color (1, 1, 1, 0);
        script.OnPointDown = OnPointerDown;
        script.OnPointUp = OnPointerUp;
        OnDoubleClickDecal = () => {
            InputScript.textComponent.raycastTarget = true;
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject (InputScript.gameObject);
            InputScript.OnPointerClick (new UnityEngine.EventSystems.PointerEventData (UnityEngine.EventSystems.EventSystem.current));
        };
    }

    protected override void Update ()
    {
        currentRightSide = transform.rotation * RightSide;
        currentUp = transform.rotation * UpSide;
        // A right axis pointing toward negative x, or an up axis toward negative y, means the
        // decal is flipped on that axis, so the field is turned 180 degrees on it to undo the
        // mirroring.
        var yAngle = currentRightSide.x > 0 ? 0 : 180;
        var xAngle = currentUp.y > 0 ? 0 : 180;
        InputScript.transform.localRotation = Quaternion.Euler (xAngle, yAngle, 0);
        if (InputRectTransform.rect.width < MinThreshold || InputRectTransform.rect.height < MinThreshold) {
            InputScript.textComponent.enabled = false;
        } else {
            InputScript.textComponent.enabled = true;
        }
    }

    public override void Rotate (Vector3 axis, float angle, Space space)
    {
        base.Rotate (axis, angle, space);
    }
}
