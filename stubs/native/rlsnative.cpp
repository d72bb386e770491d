// Native shim of the OpenCVForUnity and DlibFaceLandmarkDetector replacements: plain C calls over Debian's OpenCV and dlib.
#include <opencv2/imgproc.hpp>
#include <opencv2/objdetect.hpp>
#include <dlib/image_processing/frontal_face_detector.h>
#include <dlib/image_processing.h>
#include <cstring>
#include <exception>
#include <string>
#include <vector>

static thread_local std::string lastError;

template <class F> static int guard(F f)
{
    try
    {
        return f();
    }
    catch (const std::exception& e)
    {
        lastError = e.what();
        return -1;
    }
}

struct Landmarker
{
    dlib::frontal_face_detector detector = dlib::get_frontal_face_detector();
    dlib::shape_predictor predictor;
};

static dlib::array2d<dlib::rgb_pixel> toDlib(const unsigned char* px, int rows, int cols, int cn)
{
    dlib::array2d<dlib::rgb_pixel> img(rows, cols);
    for (int r = 0; r < rows; r++)
        for (int c = 0; c < cols; c++)
        {
            const unsigned char* p = px + ((size_t)r * cols + c) * cn;
            img[r][c] = dlib::rgb_pixel(p[0], p[1], p[2]);
        }
    return img;
}

extern "C"
{
    const char* rls_last_error() { return lastError.c_str(); }

    // Converts rows x cols x cn bytes with cv::cvtColor into dst (same rows and cols); returns the result's channel count.
    int rls_cvt_color(const unsigned char* src, int rows, int cols, int cn, int code, unsigned char* dst, int dstSize)
    {
        return guard([&] {
            cv::Mat in(rows, cols, CV_8UC(cn), (void*)src), out;
            cv::cvtColor(in, out, code);
            int size = (int)(out.total() * out.elemSize());
            CV_Assert(size <= dstSize);
            std::memcpy(dst, out.data, size);
            return out.channels();
        });
    }

    int rls_equalize_hist(const unsigned char* src, int rows, int cols, int cn, unsigned char* dst)
    {
        return guard([&] {
            cv::Mat in(rows, cols, CV_8UC(cn), (void*)src), out(rows, cols, CV_8UC1, dst);
            cv::equalizeHist(in, out);
            return 0;
        });
    }

    void* rls_cascade_load(const char* path)
    {
        auto* c = new cv::CascadeClassifier();
        lastError = "no cascade in this file";
        if (guard([&] { return c->load(path) ? 0 : -1; }) == 0)
            return c;
        delete c;
        return nullptr;
    }

    void rls_cascade_free(void* c) { delete (cv::CascadeClassifier*)c; }

    // Writes up to max rects (x, y, w, h) into out; returns how many were found.
    int rls_cascade_detect(void* c, const unsigned char* gray, int rows, int cols, double scale, int neighbours, int flags,
        int minW, int minH, int maxW, int maxH, int* out, int max)
    {
        return guard([&] {
            std::vector<cv::Rect> found;
            ((cv::CascadeClassifier*)c)->detectMultiScale(cv::Mat(rows, cols, CV_8UC1, (void*)gray), found, scale, neighbours,
                flags, cv::Size(minW, minH), cv::Size(maxW, maxH));
            for (int i = 0; i < (int)found.size() && i < max; i++)
            {
                int* o = out + i * 4;
                o[0] = found[i].x; o[1] = found[i].y; o[2] = found[i].width; o[3] = found[i].height;
            }
            return (int)found.size();
        });
    }

    void* rls_landmark_load(const char* path)
    {
        auto* l = new Landmarker();
        if (guard([&] { dlib::deserialize(path) >> l->predictor; return 0; }) == 0)
            return l;
        delete l;
        return nullptr;
    }

    void rls_landmark_free(void* l) { delete (Landmarker*)l; }

    // Runs dlib's frontal face detector; writes up to max boxes (left, top, width, height); returns how many were found.
    int rls_landmark_faces(void* l, const unsigned char* px, int rows, int cols, int cn, int* out, int max)
    {
        return guard([&] {
            std::vector<dlib::rectangle> faces = ((Landmarker*)l)->detector(toDlib(px, rows, cols, cn));
            for (int i = 0; i < (int)faces.size() && i < max; i++)
            {
                int* o = out + i * 4;
                o[0] = faces[i].left(); o[1] = faces[i].top(); o[2] = faces[i].width(); o[3] = faces[i].height();
            }
            return (int)faces.size();
        });
    }

    // Runs dlib's shape predictor in the box; writes x, y of each point into out (2 * max floats); returns the point count.
    int rls_landmark_points(void* l, const unsigned char* px, int rows, int cols, int cn, int x, int y, int w, int h, float* out, int max)
    {
        return guard([&] {
            dlib::full_object_detection shape = ((Landmarker*)l)->predictor(toDlib(px, rows, cols, cn),
                dlib::rectangle(x, y, x + w - 1, y + h - 1));
            int n = (int)shape.num_parts();
            for (int i = 0; i < n && i < max; i++)
            {
                out[i * 2] = (float)shape.part(i).x();
                out[i * 2 + 1] = (float)shape.part(i).y();
            }
            return n;
        });
    }
}
