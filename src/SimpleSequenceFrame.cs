/*
 * Plays a sprite-sheet animation on a mesh by swapping the mesh's UVs frame by frame. Initialize
 * reads the frame layout from decalInfo.sequence, or else from the sequenceInfo JSON, or else from
 * textAsset. It precomputes one four-corner UV set per frame and puts the texture on the
 * renderer's material. Play starts RenderAnimation through CoroutineManager, or resumes it if
 * paused. Pause freezes the current frame, and Stop lets the loop end at its next check.
 * Initialize must run before Play.
 */
using DG.Tweening;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SimpleSequenceFrame : MonoBehaviour
{
    public string sequenceInfo;
    public TextAsset textAsset;
    public Texture2D texture;

    private SequenceFrameInfo _sfInfo;
    bool isStop = true;
    Rect[] rects;
    List<List<Vector2>> uvs;
    float interval;
    Renderer _RenderTarget;
    MeshFilter _RenderMesh;
    bool isPause = false;

    IEnumerator RenderAnimation()
    {
        int i = 0;
        // isStop is read only between waits, so a Stop takes effect up to one interval later.
        while (i < _sfInfo.totalframe && !isStop)
        {
            // While paused, i stays the same and the coroutine keeps waiting, so Play resumes from
            // the same frame.
            if (!isPause)
            {
                _RenderMesh.mesh.SetUVs(0, uvs[i]);
                i++;
            }
             yield return new WaitForSeconds(interval);
            // When looping, the index wraps to frame 0. Otherwise i equals totalframe and the
            // while loop ends.
            if (i == _sfInfo.totalframe && _sfInfo.isloop == 1)
            {
                i = 0;
            }
        }
        // Ended, so the next Play starts again from frame 0.
        isStop = true;
    }

    public void Initialize(DecalInfo decalInfo, Texture2D texture2D)
    {
        _sfInfo = decalInfo.sequence;
        texture = texture2D;

        if (_sfInfo == null)
        {
            if (!string.IsNullOrEmpty(sequenceInfo))
            {
                _sfInfo = JsonMapper.ToObject<SequenceFrameInfo>(sequenceInfo);
            }
            if (textAsset && _sfInfo == null)
            {
                _sfInfo = JsonMapper.ToObject<SequenceFrameInfo>(textAsset.text);
            }
            if (_sfInfo == null)
            {
                // Without any sequence info, the method returns before building frames or
                // assigning the texture.
                return;
            }
        }
        // Duration is the total time for all frames in seconds. For example, 2.0 s over 20 frames
        // gives 0.1 s per frame.
        interval = (float)_sfInfo.duration / _sfInfo.totalframe;
        rects = new Rect[_sfInfo.totalframe];
        uvs = new List<List<Vector2>>();
        for (int i = 0; i < rects.Length; i++)
        {
            int oriX;
            int oriY;
            // Frames run along rows of numX cells when isvertical is 1 and down columns of numY
            // cells otherwise, while cell size always comes from numX and numY.
            if (_sfInfo.isvertical == 1)
            {
                // With numX 4 and numY 2, frame 5 gives cell (1,1), so its rect is x 0.25, y 0.5,
                // width 0.25, height 0.5. In the column branch, frame 5 gives cell (2,1).
                oriX = i % _sfInfo.numX;
                oriY = i / _sfInfo.numX;
            }
            else
            {
                oriX = i / _sfInfo.numY;
                oriY = i % _sfInfo.numY;
            }
            float width = 1f / _sfInfo.numX;
            float height = 1f / _sfInfo.numY;
            rects[i] = new Rect(oriX * width, oriY * height, width, height);
            // The corners are bottom-left, top-right, bottom-right, top-left, and the mesh's four
            // vertices must be in that order. oriY counts up from the UV origin at the bottom, so
            // row 0 is the bottom of the sheet.
            uvs.Add(new List<Vector2>() { new Vector2(oriX * width, oriY * height), new Vector2((oriX + 1) * width, (oriY + 1) * height), new Vector2((oriX + 1) * width, oriY * height), new Vector2(oriX * width, (oriY + 1) * height) });
            Log.d(oriX + "  " + oriY + "  " + rects[i]);
        }
        _RenderTarget = GetComponent<Renderer>();
        if (_RenderTarget)
        {
            // Reading Renderer.material gives this renderer its own material instance, so setting
            // the texture does not change the shared material.
            _RenderTarget.material.mainTexture = texture;
            _RenderMesh = _RenderTarget.GetComponent<MeshFilter>();

        }
    }
    
    public void Play()
    {
        // If the animation is already running, Play only clears the pause.
        if (this.isStop)
        {
            this.isStop = false;
            this.isPause = false;
            CoroutineManager.Instance.DoAction(this.RenderAnimation());
        }
        else
        {
            this.isPause = false;
        }
    }

    public void Pause()
    {
        this.isPause = true;
    }

    public void Stop()
    {
        this.isStop = true;

    }
}

/// <summary>
/// LitJson fills these fields by matching JSON keys to field names. The flags isvertical and isloop
/// mean true when they equal 1.
/// </summary>
public class SequenceFrameInfo
{
    public int width;
    public int height;
    public int cell_width;
    public int cell_height;
    public int numX;
    public int numY;
    public int totalframe;
    public int isvertical;
    public double duration;
    public int isloop;
}
