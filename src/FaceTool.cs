/*
 * Finds face rectangles and per-face landmark points in an RGBA OpenCV Mat. Faces are located with
 * either an OpenCV Haar cascade or the Dlib detector, and landmarks always come from the Dlib
 * detector. Init loads both models into static fields that the short overloads read, so Init must
 * run before those overloads; the long overloads take the models as arguments instead. Haar
 * results come from a histogram-equalized grayscale copy and are shifted down by a tenth of their
 * height, while Dlib results are used as returned. Landmark detection passes the rectangles
 * through a rectangle tracker and runs the landmark model on each tracked one.
 */
using DlibFaceLandmarkDetector;
using OpenCVForUnity;
using PrincessMirror;
using System.Collections.Generic;
using UnityEngine;
using Rect = UnityEngine.Rect;

public class FaceTool
{
    /// <summary>
    /// Haar特征检测器
    /// </summary>
    private static CascadeClassifier m_Cascade;
    /// <summary>
    /// LandmarkDetector对象, 使用Dilb检测人脸坐标时必须初始化
    /// </summary>
    private static FaceLandmarkDetector m_FaceLandmarkDetector;
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="cascadeFilePath"></param>
    /// <param name="faceLandmarkFilePath"></param>
    public static void Init(string cascadeFilePath, string faceLandmarkFilePath)
    {
        // Each model is optional: an empty path only logs and leaves that field unchanged, which
        // is null if it was never set.
        if (!string.IsNullOrEmpty(cascadeFilePath))
        {
            m_Cascade = new CascadeClassifier(cascadeFilePath);
        }
        else
        {
            Debug.Log("The given cascade file path is :" + cascadeFilePath);
        }

        if (!string.IsNullOrEmpty(faceLandmarkFilePath))
        {
            m_FaceLandmarkDetector = new FaceLandmarkDetector(faceLandmarkFilePath);
        }
        else
        {
            Debug.Log("The given face landmark file path is :" + faceLandmarkFilePath);
        }
    }

    /// <summary>
    /// 人脸检测, 检测矩形
    /// </summary>
    /// <param name="mat">d待检测图像</param>
    /// <param name="useDlibFaceDetecter">是否使用Dilb的人脸检测器, 如果不使用则采用Haar人脸检测器</param>
    /// <returns></returns>
    public static List<Rect> DetectFace(Mat mat, bool useDlibFaceDetecter = false)
    {
        // Returns null only when neither model is loaded; if just one is loaded the call goes
        // ahead, so the chosen detector must be the loaded one.
        if (m_Cascade == null && m_FaceLandmarkDetector == null)
        {
            Debug.Log("Face detection tool file not set...");
            return null;
        }

        return DetectFace(mat, useDlibFaceDetecter, m_Cascade, m_FaceLandmarkDetector);
    }

    /// <summary>
    /// 人脸检测, 检测矩形
    /// </summary>
    /// <param name="mat">待检测的图像</param>
    /// <param name="useDlibFaceDetecter">是否使用Dilb的人脸检测器, 如果不使用则采用Haar人脸检测器</param>
    /// <param name="cascade">Haar人脸检测器</param>
    /// <param name="faceLandmarkDetector">Dilb人脸检测器</param>
    /// <returns>检测到的人脸区域</returns>
    public static List<Rect> DetectFace(Mat mat, bool useDlibFaceDetecter = false, CascadeClassifier cascade = null, FaceLandmarkDetector faceLandmarkDetector = null)
    {
        // Detect takes no image argument, so the image is set on the detector first. When no face
        // is found, this branch falls through to the final return and yields null, not an empty
        // list.
        if (useDlibFaceDetecter)
        {
            OpenCVForUnityUtils.SetImage(faceLandmarkDetector, mat);
            List<Rect> detectedObjects = faceLandmarkDetector.Detect();
            if (detectedObjects.Count >= 1)
                return detectedObjects;
        }
        else
        {
            using (Mat gray = new Mat())
            using (Mat equalizeHistMat = new Mat())
            using (MatOfRect faces = new MatOfRect())
            {
                Imgproc.cvtColor(mat, gray, Imgproc.COLOR_RGBA2GRAY);
                Imgproc.equalizeHist(gray, equalizeHistMat);

                // Uses a scale step of 1.1 and two neighbours per hit. The smallest face searched
                // is a square 15% of the image width, e.g. 96×96 for a 640-wide image, and the
                // empty Size sets no upper limit.
                cascade.detectMultiScale(equalizeHistMat, faces, 1.1f, 2,
                    Objdetect.CASCADE_SCALE_IMAGE,
                    new Size(equalizeHistMat.cols() * 0.15, equalizeHistMat.cols() * 0.15), new Size());

                List<OpenCVForUnity.Rect> detectedObjects = faces.toList();

                List<UnityEngine.Rect> result = new List<Rect>();
                if (detectedObjects.Count >= 1)
                {
                    for (int i = 0; i < detectedObjects.Count; i++)
                    {
                        UnityEngine.Rect faceRect = new Rect(detectedObjects[i].x, detectedObjects[i].y, detectedObjects[i].width, detectedObjects[i].height);
                        // Each box moves down by 10% of its height, e.g. a 200-pixel box at y 50
                        // ends at y 70. Unlike the Dlib branch, finding no faces returns an empty
                        // list.
                        faceRect.y += (int)(faceRect.height * 0.1f);
                        result.Add(faceRect);
                    }
                }

                return result;
            }
        }

        return null;
    }

    /// <summary>
    /// 人脸检测, 检测每个人脸的landmark
    /// </summary>
    /// <param name="rgbaMat">待检测的图像</param>
    /// <returns></returns>
    public static List<List<Vector2>> DetectFaceLandmark(Mat rgbaMat)
    {
        // Runs Haar detection with the static models and a fresh tracker, so Init must have loaded
        // both files.
        return DetectFaceLandmark(rgbaMat, false, m_Cascade, m_FaceLandmarkDetector, null);
    }

    /// <summary>
    /// 人脸检测, 检测每个人脸的landmark
    /// </summary>
    /// <param name="rgbaMat">待检测的图像</param>
    /// <param name="useDlibFaceDetecter">是否使用Dilb的人脸检测器, 如果不使用则采用Haar人脸检测器</param>
    /// <param name="cascade">Haar人脸检测器</param>
    /// <param name="faceLandmarkDetector">Dilb人脸检测器</param>
    /// <param name="rectangleTracker">用来跟踪人脸</param>
    /// <returns>返回所有人脸的Landmark</returns>
    public static List<List<Vector2>> DetectFaceLandmark(Mat rgbaMat, bool useDlibFaceDetecter = false, CascadeClassifier cascade = null, FaceLandmarkDetector faceLandmarkDetector = null, OpenCVForUnity.RectangleTrack.RectangleTracker rectangleTracker = null)
    {
        Mat gray = new Mat(rgbaMat.rows(), rgbaMat.cols(), CvType.CV_8UC1);
        List<OpenCVForUnity.Rect> detectResult = new List<OpenCVForUnity.Rect>();

        if (useDlibFaceDetecter)
        {
            OpenCVForUnityUtils.SetImage(faceLandmarkDetector, rgbaMat);
            List<UnityEngine.Rect> result = faceLandmarkDetector.Detect();
            foreach (var unityRect in result)
            {
                // Dlib returns float Unity rectangles; they are truncated to the integer OpenCV
                // rectangles the tracker takes.
                detectResult.Add(new OpenCVForUnity.Rect((int)unityRect.x, (int)unityRect.y, (int)unityRect.width, (int)unityRect.height));
            }
        }
        else
        {
            Imgproc.cvtColor(rgbaMat, gray, Imgproc.COLOR_RGBA2GRAY);
            using (Mat equalizeHistMat = new Mat())
            using (MatOfRect faces = new MatOfRect())
            {
                Imgproc.equalizeHist(gray, equalizeHistMat);
                cascade.detectMultiScale(equalizeHistMat, faces, 1.1f, 2, 0 | Objdetect.CASCADE_SCALE_IMAGE, new Size(equalizeHistMat.cols() * 0.15, equalizeHistMat.cols() * 0.15), new Size());
                detectResult = faces.toList();
            }

            foreach (var r in detectResult)
            {
                r.y += (int)(r.height * 0.1f);
            }
        }
        gray.Dispose();

        // Without a caller-supplied tracker, a new one is made on every call and holds nothing
        // from earlier calls. Passing the same tracker keeps its state between calls.
        if (rectangleTracker == null)
        {
            rectangleTracker = new OpenCVForUnity.RectangleTrack.RectangleTracker(null);
        }

        rectangleTracker.UpdateTrackedObjects(detectResult);
        List<OpenCVForUnity.RectangleTrack.TrackedRect> trackedRects = new List<OpenCVForUnity.RectangleTrack.TrackedRect>();
        rectangleTracker.GetObjects(trackedRects, true);

        // The landmark model runs even after Haar detection, so faceLandmarkDetector is required
        // in both modes. The image is set again because the Haar branch never handed it to the
        // detector.
        OpenCVForUnityUtils.SetImage(faceLandmarkDetector, rgbaMat);

        List<List<Vector2>> faceLandmarks = new List<List<Vector2>>();

        // The result holds one point list per tracked rectangle, in the tracker's order; no
        // tracked rectangles gives an empty list, not null.
        for (int i = 0; i < trackedRects.Count; i++)
        {
            OpenCVForUnity.RectangleTrack.TrackedRect tr = trackedRects[i];
            Rect faceRect = new Rect(tr.x, tr.y, tr.width, tr.height);

            // 检测人脸部特征
            var landmarks = faceLandmarkDetector.DetectLandmark(faceRect);
            faceLandmarks.Add(landmarks);
        }

        return faceLandmarks;
    }
}
