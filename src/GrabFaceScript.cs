/*
 * Grabs a rectangle of the screen after the camera this script is on has rendered. TakeScreenshot
 * saves the anti-aliasing setting, turns anti-aliasing off and arms a capture. OnPostRender waits
 * a frame, reads the pixels into screenshot, restores anti-aliasing and raises ScreenReadyEvent.
 */
using UnityEngine;

public class GrabFaceScript : MonoBehaviour
{
    public delegate void ScreenReadyEventDelegate();
    public event ScreenReadyEventDelegate ScreenReadyEvent;

    private bool capturing;
    private Rect captureRect;
    private int oldAntiAliasingSettings;

    private int noAACountdown;
    public Texture2D screenshot { get; private set; }

    private void OnPostRender()
    {
        if (capturing)
        {
            // The countdown starts at 2, so the first render after the request only decrements it
            // and the second render reads the pixels.
            noAACountdown--;
            if (noAACountdown > 0) return;
            screenshot = new Texture2D(Mathf.RoundToInt(captureRect.width), Mathf.RoundToInt(captureRect.height), TextureFormat.RGB24, false);
            screenshot.ReadPixels(captureRect, 0, 0, false);
            screenshot.Apply();
            // The suffix is only the millisecond part of the current time, padded to three digits.
            screenshot.name = name + "_" + System.DateTime.Now.Millisecond.ToString("D3");
            capturing = false;
            QualitySettings.antiAliasing = oldAntiAliasingSettings;
            if (ScreenReadyEvent != null)
            {
                ScreenReadyEvent();
            }
        }
    }

    public void TakeScreenshot(float startX, float startY, float endX, float endY)
    {
        oldAntiAliasingSettings = QualitySettings.antiAliasing;
        QualitySettings.antiAliasing = 0;
        // Width and height are the end coordinates minus the start ones.
        captureRect = new Rect(startX, startY, endX-startX, endY-startY);
        noAACountdown = 2;
        capturing = true;
    }

    public void TakeScreenshot(Rect rect)
    {
        oldAntiAliasingSettings = QualitySettings.antiAliasing;
        QualitySettings.antiAliasing = 0;
        captureRect = new Rect(rect.x, rect.y, rect.width, rect.height);
        noAACountdown = 2;
        capturing = true;
    }
}
