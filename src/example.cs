/*
 * Test component with two on-screen buttons. One loads the cascade and landmark model files into
 * FaceTool. The other detects landmarks on inputImage, marks the first face's points, saves the
 * image as test.png and logs the points, so Init Tool must be pressed first.
 */
using DlibFaceLandmarkDetector;
using OpenCVForUnity;
using System.IO;
using System.Linq;
using UnityEngine;
using Rect = UnityEngine.Rect;

public class example : MonoBehaviour
{
    public Texture2D inputImage;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 绘制GUI
    /// </summary>
    private void OnGUI()
    {


        if (GUI.Button(new Rect(10, 10, 100, 100), "Init Tool"))
        {
            FaceTool.Init(OpenCVForUnity.Utils.getFilePath(C.CASCADE_FILE, false), DlibFaceLandmarkDetector.Utils.getFilePath(C.LANDMARK_FILE_NAME, false));
        }

        if (GUI.Button(new Rect(10, 120, 100, 100), "Detect Face LandeMark"))
        {
            // inputImage must be readable for texture2DToMat and SetPixel. The Mat is disposed
            // right after detection because only the returned points are used.
            Mat rgbaMat = new Mat(inputImage.height, inputImage.width, CvType.CV_8UC4);
            OpenCVForUnity.Utils.texture2DToMat(inputImage, rgbaMat);

            var landmarks = FaceTool.DetectFaceLandmark(rgbaMat);
            rgbaMat.Dispose();
            if (landmarks != null && landmarks.Count > 0)
            {
                foreach (var point in landmarks.First())
                {
                    // Each point becomes a five-pixel green plus; y is flipped because SetPixel
                    // counts rows from the bottom.
                    inputImage.SetPixel((int)point.x - 1, inputImage.height - (int)point.y, Color.green);
                    inputImage.SetPixel((int)point.x, inputImage.height - (int)point.y, Color.green);
                    inputImage.SetPixel((int)point.x + 1, inputImage.height - (int)point.y, Color.green);
                    inputImage.SetPixel((int)point.x, inputImage.height - (int)point.y - 1, Color.green);
                    inputImage.SetPixel((int)point.x, inputImage.height - (int)point.y + 1, Color.green);
                }
                inputImage.Apply();
                // Apply uploads the edited pixels, and the PNG path is relative to the working
                // directory.
                File.WriteAllBytes("test.png", inputImage.EncodeToPNG());

                print(landmarks.First().Count);
                foreach (var point in landmarks.First())
                {
                    Debug.Log(point);
                }
            }
            else
            {
                Debug.Log("not detect face");
            }
        }
    }
}
