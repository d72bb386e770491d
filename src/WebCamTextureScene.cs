using System;
using Pelbezo.Utility;
using UnityEngine;

public class WebCamTextureScene : MonoBehaviour
{
    public WebCamTextureToMatHelper webCamTextureToMatHelper;
    public Action OnOpenMouth;
    public Action OnCloseMouth;

    public void OnChangeCameraButton()
    {
    }
}
