/*
 * Every frame, in edit mode too, centres this panel, shrinks it by ScalarValue and sizes it
 * ScalarValue times the root, publishing that size in ScreenSize.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PanelScalar : UGUIBehaviour{

    public static Vector2 ScreenSize;
    public float ScalarValue = 2;
    private RectTransform rootRectTransform;

    // Use this for initialization
    void Start()
    {
        this.rootRectTransform = rectTransform.root.GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        if (ScalarValue != 0)
        {

            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            // With ScalarValue 2 and a 1080 by 1920 root, the panel is 2160 by 3840 at half scale,
            // filling the root.
            rectTransform.localScale = new Vector3(1.0f / ScalarValue, 1.0f / ScalarValue);

            rectTransform.pivot = new Vector2(0.5f, 0.5f);

            rectTransform.sizeDelta = rootRectTransform.rect.size * ScalarValue;
            
            ScreenSize = rectTransform.sizeDelta;

        }
    }
}
