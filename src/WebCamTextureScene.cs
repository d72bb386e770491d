using System;
using System.Collections.Generic;
using OpenCVForUnity;
using Pelbezo.Utility;
using PrincessMirror;
using UnityEngine;

// Sits on the camera quad: shows the camera image on it, tracks the face and drives the filter's
// decorations and the mouth events.
public class WebCamTextureScene : MonoBehaviour
{
    public WebCamTextureToMatHelper webCamTextureToMatHelper;
    public TrackedMeshOverlay trackedMeshOverlay;
    public Action OnOpenMouth;
    public Action OnCloseMouth;

    private bool m_IsMouthOpen;

    void Start()
    {
        Singleton<FilterManager>.Instance.OnChangeDecorate = trackedMeshOverlay.Fill;
        FaceTool.Init(OpenCVForUnity.Utils.getFilePath(C.CASCADE_FILE), DlibFaceLandmarkDetector.Utils.getFilePath(C.LANDMARK_FILE_NAME));
        webCamTextureToMatHelper.onInitialized.AddListener(OnWebCamTextureToMatHelperInitialized);
        webCamTextureToMatHelper.Init();
    }

    // One unit per camera pixel, and the view exactly as high as the image.
    void OnWebCamTextureToMatHelperInitialized()
    {
        Mat mat = webCamTextureToMatHelper.GetMat();
        GetComponent<Renderer>().material.mainTexture = webCamTextureToMatHelper.GetWebCamTexture();
        transform.localScale = new Vector3(mat.cols(), mat.rows(), 1);
        Camera.main.orthographicSize = mat.rows() / 2f;
    }

    void Update()
    {
        if (!webCamTextureToMatHelper.IsPlaying() || !webCamTextureToMatHelper.DidUpdateThisFrame())
        {
            return;
        }
        Mat rgbaMat = webCamTextureToMatHelper.GetMat();
        List<List<Vector2>> faces = FaceTool.DetectFaceLandmark(rgbaMat);
        // One set of decorations, so only the first face wears them.
        if (faces.Count == 0)
        {
            return;
        }
        List<Vector2> points = LandmarkUtil.SmoothLandmark(0, faces[0]);
        // Landmarks are image pixels from the top-left and the image is centred on this quad; this
        // centre puts a part fixed on a landmark on that landmark's pixel.
        Vector2 size = new Vector2(rgbaMat.cols(), rgbaMat.rows());
        Vector2 center = new Vector2(size.x / 2 - transform.position.x, -size.y / 2 - transform.position.y);
        foreach (TrackedMesh tm in trackedMeshOverlay.TrackedMeshes)
        {
            TextureMappingHelper tmh = tm.TextureMapHelper;
            tmh.H_UNIT = (int)Vector2.Distance(points[0], points[16]);
            tmh.V_UNIT = (int)Vector2.Distance(points[27], points[8]);
            tmh.UpdateVertices(points, center, size);
        }
        UpdateMouth(points);
    }

    // Open while the inner lips are further apart than a fifth of the mouth's width. The mouth
    // counts as closed at first, and the events are raised on each change only.
    public void UpdateMouth(List<Vector2> points)
    {
        bool open = Vector2.Distance(points[62], points[66]) > Vector2.Distance(points[48], points[54]) / 5f;
        if (open == m_IsMouthOpen)
        {
            return;
        }
        m_IsMouthOpen = open;
        Action handler = open ? OnOpenMouth : OnCloseMouth;
        if (handler != null)
        {
            handler();
        }
    }

    public void OnChangeCameraButton()
    {
        webCamTextureToMatHelper.requestedIsFrontFacing = !webCamTextureToMatHelper.requestedIsFrontFacing;
        webCamTextureToMatHelper.Init();
    }
}
