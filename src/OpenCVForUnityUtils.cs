/*
 * Feeds a Mat to the face landmark detector: its pixel array, then its column, row and channel
 * counts.
 */
using DlibFaceLandmarkDetector;
using OpenCVForUnity;

namespace PrincessMirror
{
    public static class OpenCVForUnityUtils
    {
        public static void SetImage(FaceLandmarkDetector faceLandmarkDetector, Mat imgMat)
        {
            faceLandmarkDetector.SetImage(imgMat.pixels, imgMat.cols(), imgMat.rows(), imgMat.channels());
        }
    }
}
