/*
 * Popup showing one message that closes itself after WindowDuration seconds of frame time.
 */
using UnityEngine;

public class AlertWindow : PopWindow
{
    public TMPro.TMP_Text msgText;
    [System.NonSerialized]
    public float WindowDuration = 1.2f;
    private float m_ExistTime = 0;
    public AlertWindow()
    {
    }

    public override void Start()
    {
        base.Start();
    }
    public void SetText(string msg)
    {
        msgText.text = msg;
    }

    void Update()
    {
        m_ExistTime += Time.deltaTime;
        // Past the limit Close is called every frame; PopWindow makes the later calls no-ops.
        if (m_ExistTime>=WindowDuration)
        {
            Close();
        }
    }
}
