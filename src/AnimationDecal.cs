/*
 * Plays a sprite-sheet animation on a decal by showing one grid cell of its texture at a time.
 * Initialize precomputes a Rect and a UV quad for each frame. Play starts the RenderAnimation
 * coroutine, which picks a frame on a fixed interval. Update marks the vertices dirty every frame
 * so OnPopulateMesh applies the picked UVs. Selecting the decal stops playback and deselecting
 * plays it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationDecal : Decal
{
    private Rect[] rects;
    private List<List<Vector2>> uvs;
    private float interval;
    private SequenceFrameInfo _sfInfo;

    [SerializeField]
    private float deltaX;
    [SerializeField]
    private float deltaY;

    /// <summary>
    /// Forces a mesh rebuild every frame, so a frame switch made by the coroutine shows up on
    /// screen.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        this.SetVerticesDirty();
    }

    public override void Initialize(string jsonInfo)
    {
        base.Initialize(jsonInfo);
        _sfInfo = decalInfo.sequence;
        InitializeMesh();
    }

    private bool  isStop = true;
    private bool isPause = false;
    private int playCount;
    /// <summary>
    /// isStop starts true, so the first call launches the coroutine; while a run is live, Play only
    /// lifts a pause.
    /// </summary>
    public void Play()
    {
        if(isStop)
        {   
            
            isStop = false;
            isPause = false;
            Singleton<CoroutineManager>.Instance.DoAction(RenderAnimation());
        }
        else
        {
            isPause = false;
        }
    }

    public void Pause()
    {
        isPause = true;
    }

    /// <summary>
    /// Only sets the flag; the loop sees it after its current wait ends.
    /// </summary>
    public void Stop()
    {
        isStop = true;
    }

    public override void OnLostSelect()
    {
        base.OnLostSelect();
        Play();
    }

    public override void OnSelected()
    {
        base.OnSelected();
        Stop();
    }

    private void InitializeMesh()
    {
        // For example, a duration of 2 over 8 frames gives 0.25 s per frame; the cast keeps the
        // division fractional.
        interval = (float)this._sfInfo.duration / this._sfInfo.totalframe;

        rects = new Rect[_sfInfo.totalframe];
        uvs = new List<List<Vector2>>();

        for(int i =0; i<rects.Length;i++)
        {
            int nx, ny;
            // vertical  向下, horizontal 向右
            if (_sfInfo.isvertical == 1)
            {
                // Frames run along rows of numX cells; the other layout runs down columns of numY.
                nx = i % _sfInfo.numX;
                ny = i / _sfInfo.numX;
            }
            else
            {
                nx = i / _sfInfo.numY;
                ny = i % _sfInfo.numY;
            }
            
            deltaX = 1f / _sfInfo.numX;
            deltaY = 1f / _sfInfo.numY;
            // With numX 4, numY 2 and isvertical 1, frame 5 gives nx 1 and ny 1, so its rect is
            // (0.25, 0.5, 0.25, 0.5).
            rects[i] = new Rect(nx * deltaX, ny * deltaY, deltaX, deltaY);
            uvs.Add(new List<Vector2>() {
                new Vector2(nx * deltaX,ny * deltaY) ,
                new Vector2(nx * deltaX,(ny+1)* deltaY),
                new Vector2((nx+1)* deltaX,(ny+1)* deltaY),
                new Vector2((nx+1)* deltaX,ny * deltaY)});
            Log.d(nx + "  " + ny +"  " + rects[i]);
        }
    }

    private List<Vector2> _currentUV;
    protected override void OnPopulateMesh(Mesh m)
    {
        base.OnPopulateMesh(m);
        m.SetUVs(0, _currentUV);
    }


    System.Collections.IEnumerator  RenderAnimation()
    {
        // A later Play starts a new loop; this one then ends at its next tick.
        int run = ++playCount;
        int i = 0;
        while (i < _sfInfo.totalframe && !isStop && run == playCount)
        {
            // While paused, the loop keeps waiting, but neither the shown frame nor the index
            // moves.
            if (!isPause)
            {
                _currentUV = uvs[i];
                m_UVRect = rects[i];
                i += 1;
            }
            yield return new WaitForSeconds(interval);
            // Without isloop 1, the while test ends the loop here and the last frame stays shown.
            if (i == _sfInfo.totalframe && _sfInfo.isloop == 1)
            {
                i = 0;
            }
        }
    }

}
