/*
 * Places and animates one effect object over a tracked face using 2D landmark points from a webcam
 * texture. A caller passes landmarks to UpdateVertices, which waits until Delay seconds have
 * passed. It then derives a face-aligned horizontal and vertical axis from the landmarks and
 * branches on RenderType and TweenName to set the transform or rebuild mesh vertices. StartRender
 * must run for time to pass: it starts RunTranslate, which advances m_PassedTime and invokes the
 * per-frame m_OnTranslate action that some entry animations install, and for SEQUENCE it also
 * starts one sprite-sheet coroutine per material. Reset clears animation state so the next update
 * replays an entry animation, and DisposeRes unloads material textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using System.Linq;
using DG.Tweening;

/// <summary>
/// Chooses the branch taken in UpdateVertices and StartRender. SEQUENCE leaves the transform
/// untouched in UpdateVertices, and NONE has no case in either switch, so for NONE only
/// RunTranslate runs.
/// </summary>
public enum RenderType { SINGLE, SEQUENCE, PREMADEMESH, SPINE, NONE }
public class TextureMappingHelper : MonoBehaviour
{
    /// <summary>
    /// Public and serialized, so the value set in the Inspector is what the RenderType property
    /// returns. Changing it away from SEQUENCE ends any running RunSequence loop at its next step.
    /// </summary>
    public RenderType m_RenderType;
    public RenderType RenderType
    {
        get { return m_RenderType; }
        set { this.m_RenderType = value; }
    }
    private GameObject meshObject;
    [SerializeField] private Material m_Material;
    protected MeshFilter m_MeshFilter;
    protected MeshRenderer m_MeshRenderer;                //!< @v if this component has meshrenderer. caches its owning meshrenderer
    [SerializeField] protected int m_SortingOrder;
    public Color color = Color.white;

    /// <summary>
    /// Set true in Start and cleared once the Tree and CatBall branches first measure their mesh.
    /// Reset does not touch them, so the cached scale and offset are computed once per component
    /// lifetime.
    /// </summary>
    private bool isTreeFirstAppear = false;
    private bool isCatBallFirstAppear = false;
    /// <summary>
    /// Results of that first measurement, reused on every later update even if the camera or screen
    /// size changes.
    /// </summary>
    private float treeOffestY = 0.0f;
    private float ballOffestY = 0.0f;
    private float treeScale = 0.0f;
    private float ballScale = 0.0f;

    /// <summary>
    /// Being virtual, this may be overridden, but an override must still set MeshObject.
    /// UpdateVertices reads MeshObject.transform.parent and throws while MeshObject is null.
    /// </summary>
    virtual public void Awake()
    {
        this.MeshObject = this.gameObject;
    }

    protected GameObject MeshObject
    {
        get { return meshObject; }
        set { meshObject = value; }
    }

    /// <summary>
    /// Per-frame movement step invoked by RunTranslate. FlyBall, DrinkCoconut and FallCoconut
    /// install it on the first update after a Reset. Reset, and the end of FallCoconut, set it back
    /// to null.
    /// </summary>
    private System.Action m_OnTranslate;
    /// <summary>
    /// Guards one-time setup in the entry animations: the first call places the object and installs
    /// m_OnTranslate, and later calls skip to the per-frame work. Reset clears it so the entry
    /// replays.
    /// </summary>
    private bool m_IsAnimReady;
    // Start is called before the first frame update
    void Start()
    {
        // Arms the one-time measurement in the Tree and CatBall branches. An update that arrives
        // before Start finds both flags false and keeps the zero defaults for scale and offset.
        isTreeFirstAppear = true;
        isCatBallFirstAppear = true;
    }


    /// <summary>
    /// Latest landmark list passed to UpdateVertices. It is stored before the active check, so it
    /// is kept even while the object is hidden.
    /// </summary>
    List<Vector2> m_CurrentPts;

    /// <summary>
    /// Needs at least 46 landmarks, because indices 29, 36, 42 and 45 are read unconditionally;
    /// FixedOnLandMark and every indicesInLandmark entry must also be in range. Does nothing while
    /// the object is inactive or until RunTranslate has accumulated Delay seconds. With Delay at
    /// zero or below it acts at once, and without StartRender a positive Delay is never reached.
    /// </summary>
    public virtual void UpdateVertices(List<Vector2> pointsInWebCamTexture, Vector2 webCamTextureCenter, Vector2 webCamTextureSize)
    {

        this.m_CurrentPts = pointsInWebCamTexture;
        if (!gameObject.activeSelf) return;

        if (this.m_PassedTime >= Delay)
        {

            // Kept in a field rather than a local because the m_OnTranslate lambdas read it every
            // frame, so they follow the latest landmark and not the one seen when they were
            // installed.
            m_P29 = pointsInWebCamTexture[29];
            Vector2 p36 = pointsInWebCamTexture[36];
            Vector2 p45 = pointsInWebCamTexture[45];
            Vector2 p42 = pointsInWebCamTexture[42];

            // The horizontal axis runs from landmark 36 to 45. Crossing it with Vector3.back turns
            // it 90 degrees counterclockwise, so (1,0) gives (0,1) and the vertical axis stays
            // perpendicular as the line tilts.
            m_HorizontalDir = (p45 - p36).normalized;
            m_VerticalDir = Vector3.Cross(m_HorizontalDir.toVector3(), Vector3.back).toVector2().normalized;

            // Offset.x and Offset.y are measured in these units along the face axes. With H_UNIT
            // 200, baseX is 10.2, so an Offset.x of 2 moves the object 20.4 along the horizontal
            // axis.
            float baseX = H_UNIT * 0.051f;
            float baseY = V_UNIT * 0.443f;

            // A negative FixedOnLandMark means no anchor landmark: the texture center is used, and
            // the branches below choose scripted placement instead.
            var fixedPointInLandMark = FixedOnLandMark >= 0 ? pointsInWebCamTexture[FixedOnLandMark] : webCamTextureCenter;

            // x subtracts the texture center and parent x, y adds them, and each branch later
            // negates y when writing localPosition. Example: center (320,240), parent at origin
            // and point (400,100) give (80,340), which becomes local (80,-340).
            var offset = new Vector3(-webCamTextureCenter.x - MeshObject.transform.parent.position.x, webCamTextureCenter.y + MeshObject.transform.parent.transform.position.y);

            #region 
            switch (this.RenderType)
            {
                case RenderType.SINGLE:
                    if (FixedOnLandMark >= 0)
                    {
                        var position = (fixedPointInLandMark + baseX * this.m_HorizontalDir * this.Offset.x + baseY * this.m_VerticalDir * this.Offset.y).toVector3(C.PART_DEPTH + this.Offset.z) + offset;

                        this.transform.localPosition = new Vector3(position.x, -position.y, position.z);
                        // Both axes scale by H_UNIT, so the aspect ratio comes from Scale alone.
                        // Example: Scale (1.5,1) with H_UNIT 200 gives (300,200).
                        var xScale = this.Scale.x * H_UNIT;
                        var yScale = this.Scale.y * H_UNIT;
                        Vector2 scale = new Vector2(xScale, yScale);
                        this.transform.localScale = scale;
                        // FromToRotation maps the measured horizontal axis onto Vector3.right, so
                        // the z angle follows the angle of the landmark 36 to 45 line on every
                        // update.
                        var rotation = Quaternion.FromToRotation(new Vector3(m_HorizontalDir.x, m_HorizontalDir.y, 0), Vector3.right);
                        this.transform.localRotation = rotation;
                    }
                    else
                    {
                        // Without an anchor landmark, TweenName picks a scripted placement. Names
                        // with no case here keep only this Scale.
                        this.transform.localScale = this.Scale;

                        switch (this.TweenName)
                        {
                            // Both frame cases pin the object at the parent origin with a fixed
                            // scale and no rotation, so landmarks do not move them.
                            case "filter6_bg":
                                {
                                    var faceOffset = m_P29.toVector3(C.PART_DEPTH + this.Offset.z) + offset;
                                    var faceCenter = new Vector3(faceOffset.x, -faceOffset.y, faceOffset.z);
                                    var faceDir = faceCenter - this.transform.localPosition;
                                    faceDir.z = 0;
                                    this.transform.localPosition = new Vector3(0, 0, 0);
                                    this.transform.localScale = new Vector3(5, 8, 1);
                                    this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                                    break;
                                }
                            case "rainbowframe":
                                {
                                    var faceOffset = m_P29.toVector3(C.PART_DEPTH + this.Offset.z) + offset;
                                    var faceCenter = new Vector3(faceOffset.x, -faceOffset.y, faceOffset.z);
                                    var faceDir = faceCenter - this.transform.localPosition;
                                    faceDir.z = 0;
                                    this.transform.localPosition = new Vector3(0, 0, 0);
                                    this.transform.localScale = new Vector3(3.5f, 5, 1);
                                    this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                                    break;
                                }
                            case "FlyBall":
                                // Spins 20 degrees about z on each UpdateVertices call, so the
                                // spin rate follows the update rate, not elapsed time.
                                this.transform.Rotate(new Vector3(0, 0, 20f));

                                if (!this.m_IsAnimReady)
                                {
                                    // Starts at the top left; the lambda installed below then
                                    // flies it toward the target each frame.
                                    this.transform.localPosition = new Vector3(-800, 800, -5);
                                    this.m_IsAnimReady = true;

                                    // The lambda captures baseX, baseY and offset from this first
                                    // call, so later changes to H_UNIT, V_UNIT or the parent
                                    // position do not reach it. m_P29 and the axes are read live
                                    // from fields.
                                    this.m_OnTranslate = () =>
                                    {
                                        var handOffset = (m_P29 + baseX * this.m_HorizontalDir * this.Offset.x + baseY * this.m_VerticalDir * this.Offset.y).toVector3(C.PART_DEPTH + this.Offset.z) + offset;
                                        var handCenter = new Vector3(handOffset.x, -handOffset.y, handOffset.z);
                                        var dir = handCenter - this.transform.localPosition;

                                        m_MoveSpeed = 1000f;
                                        // Before contact it homes at 1000 units per second. After
                                        // contact it moves down-left at 800 per axis, about 1131
                                        // per second along the diagonal.
                                        if (!m_IsHit) this.transform.localPosition += dir.normalized * Time.deltaTime * m_MoveSpeed;
                                        else this.transform.localPosition += (Vector3.down + Vector3.left) * Time.deltaTime * 800;
                                        // Coming within 50 units counts as a hit. m_IsHit stays
                                        // set until Reset, so the ball does not home again.
                                        if (Vector3.Distance(transform.localPosition, handCenter) <= 50)
                                        {
                                            var rotation = Quaternion.FromToRotation(new Vector3(m_HorizontalDir.x, m_HorizontalDir.y, 0), Vector3.right);
                                            this.transform.localRotation = rotation;

                                            m_IsHit = true;
                                        }
                                        // Tests world y, not local y, to decide the ball is gone.
                                        // Deactivating also stops RunTranslate and makes
                                        // UpdateVertices return early.
                                        if (transform.position.y < -1500f)
                                        {
                                            gameObject.SetActive(false);
                                        }
                                    };
                                }
                                break;
                        }
                    }
                    break;
                case RenderType.SEQUENCE:
                    break;
                case RenderType.SPINE:
                    // Spine objects are also multiplied by SpineScaleRatio, which must be set
                    // first or the scale is zero. Example: Scale (1,1), ratio 0.5 and H_UNIT 200
                    // give (100,100). Most TweenName cases below overwrite this with a fixed size.
                    var xSpineScale = this.Scale.x * m_SpineScaleRatio * H_UNIT;
                    var ySpineScale = this.Scale.y * m_SpineScaleRatio * H_UNIT;
                    var spineScale = new Vector2(xSpineScale, ySpineScale);
                    this.transform.localScale = spineScale;
                    if (FixedOnLandMark >= 0)
                    {
                        var position = (fixedPointInLandMark + baseX * this.m_HorizontalDir * this.Offset.x + baseY * this.m_VerticalDir * this.Offset.y).toVector3(C.PART_DEPTH + this.Offset.z) + offset;
                        this.transform.localPosition = new Vector3(position.x, -position.y, position.z);
                        var rotation = Quaternion.FromToRotation(new Vector3(m_HorizontalDir.x, m_HorizontalDir.y, 0), Vector3.right);
                        this.transform.localRotation = rotation;
                    }
                    else
                    {
                        switch (this.TweenName)
                        {
                            case "FloatCloud":
                                // Height comes from the texture's top-edge center: center
                                // (320,240) and size (640,480) give the point (320,480). After the
                                // offsets it is scaled by 0.9, then FloatCloud advances x and
                                // keeps the current height.
                                var pos = (webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2)).toVector3(C.PART_DEPTH) + offset + Offset;
                                this.transform.SetPosY(-pos.y * 0.9f);
                                this.FloatCloud();
                                break;
                            case "FallCoconut":
                                // Movement comes from the lambda FallCoconut installs; calls after
                                // the first do nothing here.
                                this.FallCoconut();
                                break;
                            case "DrinkCoconut":
                                if (!this.m_IsAnimReady)
                                {
                                    // Starts below the view, then rises toward the target point at
                                    // 500 units per second.
                                    this.transform.localPosition = new Vector3(0, -600, -5);
                                    this.m_IsAnimReady = true;

                                    this.m_OnTranslate = () =>
                                    {
                                        m_MoveSpeed = 500f;
                                        var handOffset = (m_P29 + baseX * this.m_HorizontalDir * this.Offset.x + baseY * this.m_VerticalDir * this.Offset.y).toVector3(C.PART_DEPTH + this.Offset.z) + offset;
                                        var handCenter = new Vector3(handOffset.x, -handOffset.y, handOffset.z);
                                        var dir = handCenter - this.transform.localPosition;
                                        this.transform.localPosition += dir.normalized * Time.deltaTime * m_MoveSpeed;
                                        // Within 150 units it snaps onto the target and takes the
                                        // face rotation. From then on it snaps again each frame
                                        // while the target moves less than 150, so it stays
                                        // attached.
                                        if (Vector3.Distance(transform.localPosition, handCenter) <= 150)
                                        {
                                            var rotation = Quaternion.FromToRotation(new Vector3(m_HorizontalDir.x, m_HorizontalDir.y, 0), Vector3.right);
                                            this.transform.localRotation = rotation;

                                            this.transform.localPosition = handCenter;
                                            m_MoveSpeed = 20f;
                                        }
                                        else
                                            m_MoveSpeed = 500f;
                                    };
                                }
                                break;
                            case "Ballon":
                                // This and the following fixed-size cases share one placement: the
                                // texture's top-edge center, shifted by offset, plus the raw
                                // Offset vector (not scaled by face units), with y negated. They
                                // differ only in scale and in whether rotation is cleared.
                                var ballonPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var ballonCenter = ballonPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(ballonCenter.x, -ballonCenter.y, ballonCenter.z);
                                this.transform.localScale = new Vector3(60, 60, 1f);
                                break;
                            case "filter2_sunflower":
                                var sunflowerPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var sunflowerCenter = sunflowerPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(sunflowerCenter.x, -sunflowerCenter.y, sunflowerCenter.z);
                                this.transform.localScale = new Vector3(80, 80, 1f);
                                this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                                break;
                            case "Candy":
                                var candyPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var candyCenter = candyPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(candyCenter.x, -candyCenter.y, candyCenter.z);
                                this.transform.localScale = new Vector3(60, 60, 1f);
                                break;
                            case "filter4_cloud1_left":
                                var cloud1LPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var cloud1LCenter = cloud1LPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(cloud1LCenter.x, -cloud1LCenter.y, cloud1LCenter.z);
                                this.transform.localScale = new Vector3(60, 60, 1f);
                                this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                                break;
                            case "filter4_cloud1_right":
                                var cloud1RPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var cloud1RCenter = cloud1RPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(cloud1RCenter.x, -cloud1RCenter.y, cloud1RCenter.z);
                                this.transform.localScale = new Vector3(60, 60, 1f);
                                this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                                break;
                            case "filter5_cotton_candy":
                                var cottonPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var cottonCenter = cottonPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(cottonCenter.x, -cottonCenter.y, cottonCenter.z);
                                this.transform.localScale = new Vector3(60, 60, 1f);
                                this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                                break;
                            case "Loudspeaker":
                                var loudspeakerPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var loudspeakerCenter = loudspeakerPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(loudspeakerCenter.x, -loudspeakerCenter.y, loudspeakerCenter.z);
                                this.transform.localScale = new Vector3(80, 80, 1f);
                                break;
                            case "filter9_loudspeaker_l":
                                var loudspeakerLPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var loudspeakerLCenter = loudspeakerLPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(loudspeakerLCenter.x, -loudspeakerLCenter.y, loudspeakerLCenter.z);
                                this.transform.localScale = new Vector3(80, 80, 1f);
                                break;
                            case "filter9_loudspeaker_r":
                                var loudspeakerRPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var loudspeakerRCenter = loudspeakerRPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(loudspeakerRCenter.x, -loudspeakerRCenter.y, loudspeakerRCenter.z);
                                this.transform.localScale = new Vector3(80, 80, 1f);
                                break;
                            case "filter6_star":
                                var filter6StarPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var filter6StarCenter = filter6StarPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(filter6StarCenter.x, -filter6StarCenter.y, filter6StarCenter.z);
                                this.transform.localScale = new Vector3(60, 60, 1f);
                                this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                                break;
                            case "Leaf":
                                var leafPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var leafCenter = leafPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(leafCenter.x, -leafCenter.y, leafCenter.z);
                                this.transform.localScale = new Vector3(60, 60, 1f);
                                break;
                            case "Window":
                                var windowPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var windowCenter = windowPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(windowCenter.x, -windowCenter.y, windowCenter.z);
                                this.transform.localScale = new Vector3(60, 60, 1f);
                                break;
                            case "filter7_magic_stick":
                                var magicStickPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var magicStickCenter = magicStickPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(magicStickCenter.x, -magicStickCenter.y, magicStickCenter.z);
                                this.transform.localScale = new Vector3(70, 70, 1f);
                                break;
                            case "filter8_pumpon_l":
                                var pumpLPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var pumpLCenter = pumpLPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(pumpLCenter.x, -pumpLCenter.y, pumpLCenter.z);
                                this.transform.localScale = new Vector3(90, 90, 1f);
                                break;
                            case "filter8_pumpon_r":
                                var pumpRPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var pumpRCenter = pumpRPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(pumpRCenter.x, -pumpRCenter.y, pumpRCenter.z);
                                // The negative x scale mirrors this piece horizontally relative to
                                // its left counterpart.
                                this.transform.localScale = new Vector3(-90, 90, 1f);
                                break;
                            case "Ball":
                                var ballPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var ballCenter = ballPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(ballCenter.x, -ballCenter.y, ballCenter.z);
                                this.transform.localScale = new Vector3(60, 60, 1f);
                                break;
                            case "BallBurst":
                                var ballBurstPoint = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var ballBurstCenter = ballBurstPoint.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(ballBurstCenter.x, -ballBurstCenter.y, ballBurstCenter.z);
                                this.transform.localScale = new Vector3(60, 60, 1f);
                                break;
                            case "Tree":
                                // Mesh extents are half-sizes, so `treeExtents.x * 2` is the
                                // mesh's full width.
                                Vector3 treeExtents = GetComponent<MeshFilter>().mesh.bounds.extents;

                                Canvas canvas = FindObjectOfType<Canvas>();
                                Vector2 canvasRect = canvas.GetComponent<RectTransform>().rect.size;

                                // World-space size the orthographic camera shows: height is twice
                                // orthographicSize, and width is height times aspect.
                                float sizeCameraHeight = Camera.main.orthographicSize * 2.0f;
                                float sizeCameraWidth = sizeCameraHeight * Camera.main.aspect;
                                Vector2 canvasRectBySprite = canvasRect / canvas.referencePixelsPerUnit;
                                
                                // World point at the top center of the screen; the tree is placed
                                // down from here.
                                Vector3 anchoredMainCameraPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width/2, Screen.height, 0));

                                if(isTreeFirstAppear)
                                {
                                    // Fits the mesh width to the camera width, then lowers the
                                    // object by its scaled half-height. Example: orthographicSize
                                    // 5 and aspect 0.5625 give width 5.625. A mesh 1 unit wide
                                    // gives treeScale 5.625 and an offset of 5.625 times
                                    // extents.y.
                                    treeScale = sizeCameraWidth / (treeExtents.x * 2);
                                    treeOffestY = treeScale * (treeExtents.y);
                                    Debug.Log($"Offset Y: {treeOffestY}");
                                    isTreeFirstAppear = false;
                                }
                                // The applied scale is adjusted from the fitted one: with
                                // treeScale 5.625 it is (7.625, 0.625).
                                this.transform.localScale = new Vector3(treeScale + 2, treeScale - 5, 1f);
                                this.transform.localPosition = new Vector3(anchoredMainCameraPos.x, anchoredMainCameraPos.y - treeOffestY, 1f);

                                this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                                break;
                            case "CatBall":
                                Vector3 ballExtents = GetComponent<MeshFilter>().mesh.bounds.extents;

                                Canvas canvas2 = FindObjectOfType<Canvas>();
                                Vector2 canvasRect2 = canvas2.GetComponent<RectTransform>().rect.size;

                                float sizeCameraHeight2 = Camera.main.orthographicSize * 2.0f;
                                float sizeCameraWidth2 = sizeCameraHeight2 * Camera.main.aspect;
                                Vector2 canvasRectBySprite2 = canvasRect2 / canvas2.referencePixelsPerUnit;
                                
                                // World point at the bottom-left corner of the screen; the ball is
                                // lifted up from here.
                                Vector3 anchoredMainCameraPos2 = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));

                                if(isCatBallFirstAppear)
                                {
                                    ballScale = sizeCameraWidth2 / (ballExtents.x * 2);
                                    // Uses the same reduced scale the transform gets below, plus a
                                    // further 45 units when placing. Example: ballScale 300 gives
                                    // scale 200 and a lift of 200 times extents.y plus 45. A
                                    // fitted scale under 100 gives a negative scale, which flips
                                    // the mesh.
                                    ballOffestY = (ballScale-100) * (ballExtents.y);
                                    isCatBallFirstAppear = false;
                                }
                                this.transform.localScale = new Vector3(ballScale - 100, ballScale - 100, 1f);
                                this.transform.localPosition = new Vector3(anchoredMainCameraPos2.x, anchoredMainCameraPos2.y + ballOffestY + 45, 1f);

                                this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                                break;
                            default:
                                // Names with no case get the shared top-edge placement but keep
                                // the Spine scale and the current rotation.
                                var point = webCamTextureCenter + new Vector2(0, webCamTextureSize.y / 2);
                                var center = point.toVector3(C.PART_DEPTH + this.Offset.z) + offset + Offset;
                                this.transform.localPosition = new Vector3(center.x, -center.y, center.z);
                                break;
                        }
                    }

                    break;
                case RenderType.PREMADEMESH:
                    // Premade meshes are shaped by their vertices, so the transform is reset to
                    // Offset with unit scale and no rotation.
                    this.transform.localPosition = this.Offset;
                    this.transform.localScale = Vector3.one;
                    this.transform.localRotation = Quaternion.Euler(Vector3.zero);


                    List<Vector3> vertices = new List<Vector3>();
                    // With indicesInLandmark null or empty, the mesh is left as it is. Otherwise
                    // vertex i is landmark indicesInLandmark[i], so the mesh's triangle indices
                    // refer to positions in that array.
                    if (indicesInLandmark != null && indicesInLandmark.Length > 0)
                    {
                        for (int i = 0; i < indicesInLandmark.Length; i++)
                        {
                            int idx = indicesInLandmark[i];

                            // Unlike the other branches, this uses MeshObject's own world position
                            // rather than its parent's, then negates y. Example: center (320,240),
                            // object at origin and landmark (400,100) give vertex (80,-340).
                            float px = pointsInWebCamTexture[idx].x - webCamTextureCenter.x - MeshObject.transform.position.x;
                            float py = pointsInWebCamTexture[idx].y + webCamTextureCenter.y + MeshObject.transform.position.y;

                            px *= 1;
                            py *= -1;

                            vertices.Add(new Vector3(px, py, 0));
                        }

                        this.meshFilter.mesh.SetVertices(vertices);
                    }
                    break;
            }
            #endregion

        }
    }

    /// <summary>
    /// Landmark 29 and the face axes from the latest active update; the m_OnTranslate lambdas read
    /// these fields every frame.
    /// </summary>
    Vector2 m_P29;
    Vector2 m_HorizontalDir;
    Vector2 m_VerticalDir;

    /// <summary>
    /// Face size units supplied by the caller. H_UNIT scales horizontal offsets and all
    /// landmark-driven scale; V_UNIT only scales vertical offsets.
    /// </summary>
    int m_V_UNIT;
    int m_H_UNIT;
    public int V_UNIT
    {
        get { return m_V_UNIT; }
        set { this.m_V_UNIT = value; }
    }
    public int H_UNIT
    {
        get { return m_H_UNIT; }
        set { this.m_H_UNIT = value; }
    }

    /// <summary>
    /// Selects the scripted case in the non-landmark branches. Matching is exact and
    /// case-sensitive. An unknown name does nothing more in SINGLE and takes the default placement
    /// in SPINE.
    /// </summary>
    string m_TweenName;
    public string TweenName
    {
        get { return m_TweenName; }
        set { this.m_TweenName = value; }
    }
    /// <summary>
    /// Landmark index the object follows; any negative value switches to the scripted TweenName
    /// placement.
    /// </summary>
    public int FixedOnLandMark;

    /// <summary>
    /// Seconds that RunTranslate must accumulate in m_PassedTime before UpdateVertices starts
    /// positioning.
    /// </summary>
    public float Delay;
    private float m_PassedTime;
    /// <summary>
    /// Returns the component to its pre-animation state, so the next update waits Delay again and
    /// replays entry setup. Destroy takes effect at the end of the frame, so the forward loop over
    /// childCount still reaches every child. The Tree and CatBall measurement flags are left as
    /// they are.
    /// </summary>
    public void Reset()
    {
        this.m_IsHit = false;
        this.m_IsAnimReady = false;
        this.m_PassedTime = 0;
        this.m_OnTranslate = null;

        for ( int i = 0; i < transform.childCount; i++ )
        {
            Destroy ( transform.GetChild ( i ).gameObject );
        }
    }

    /// <summary>
    /// Set when FlyBall reaches its target; switches its lambda from homing to falling.
    /// </summary>
    private bool m_IsHit;

    SkeletonAnimation m_SpineScript;
    public SkeletonAnimation SpineScript
    {
        get
        {
            // Looks up the SkeletonAnimation on first use and caches it. The lookup is retried
            // only while the cached value is still null.
            if ( m_SpineScript == null )
            {
                m_SpineScript = GetComponent<SkeletonAnimation>();
            }
            return m_SpineScript;
        }
        set
        {
            m_SpineScript = value;
        }
    }
    [SerializeField] Vector2 m_Scale;
    public Vector2 Scale
    {
        get { return m_Scale; }
        set { m_Scale = value; }
    }
    [SerializeField] Vector3 m_Offset;
    public Vector3 Offset
    {
        get { return m_Offset; }
        set { m_Offset = value; }
    }
    /// <summary>
    /// Multiplier for Spine scale in UpdateVertices; it starts at zero unless assigned.
    /// </summary>
    protected float m_SpineScaleRatio;
    public float SpineScaleRatio
    {
        get { return m_SpineScaleRatio; }
        set { m_SpineScaleRatio = value; }
    }

    /// <summary>
    /// Speed for the homing lambdas. Each lambda sets it before moving, so a value left from
    /// another animation does not carry over.
    /// </summary>
    float m_MoveSpeed = 1000;

    /// <summary>
    /// Returns the cached MeshFilter, adding one to the GameObject if none exists, so callers
    /// always get a non-null filter.
    /// </summary>
    public MeshFilter meshFilter
    {
        get
        {
            if (this.m_MeshFilter == null)
            {
                this.m_MeshFilter = GetComponent<MeshFilter>();
            }
            if (this.m_MeshFilter == null)
            {
                this.m_MeshFilter = gameObject.AddComponent<MeshFilter>();
            }
            return this.m_MeshFilter;
        }
    }

    public MeshRenderer meshRenderer
    {
        get
        {
            if (this.m_MeshRenderer == null)
            {
                this.m_MeshRenderer = GetComponent<MeshRenderer>();
            }
            if (this.m_MeshRenderer == null)
            {
                this.m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
            }
            return this.m_MeshRenderer;
        }
    }

    /// <summary>
    /// The serialized name reaches the renderer through this setter, which also creates a
    /// MeshRenderer if none exists.
    /// </summary>
    public string sortingLayerName
    {
        get { return this.m_SortingLayerName; }
        set
        {
            this.m_SortingLayerName = value;
            this.meshRenderer.sortingLayerName = value;
        }
    }

    [SerializeField]
    protected string m_SortingLayerName = "Default";
    /// <summary>
    /// Like sortingLayerName, writing here pushes the order to the renderer; setting the serialized
    /// field on its own does not.
    /// </summary>
    public int sortingOrder
    {
        get { return this.m_SortingOrder; }
        set { this.m_SortingOrder = value; this.meshRenderer.sortingOrder = value; }
    }

    public Mesh mesh
    {
        get { return this.meshFilter.mesh; }
        set { this.meshFilter.mesh = value; }
    }

    /// <summary>
    /// The getter returns the serialized field, which may differ from what the renderer shows until
    /// this setter assigns it as the shared material.
    /// </summary>
    public Material material
    {
        get { return this.m_Material; }
        set { this.m_Material = value; this.meshRenderer.sharedMaterial = value; }
    }

    /// <summary>
    /// Reads and writes Renderer.materials on the lazily created renderer; StartRender and
    /// DisposeRes index into this array.
    /// </summary>
    public Material[] mats
    {
        get
        {
            return this.meshRenderer.materials;
        }
        set
        {
            this.meshRenderer.materials = value;
        }
    }


    /// <summary>
    /// One entry per material, matched by index in StartRender. Each entry gives a numX by numY
    /// grid, a column-first flag and a cycle duration.
    /// </summary>
    public SequenceFrameInfo[] SequenceInfos;

    /// <summary>
    /// Call once per activation: each call starts another RunTranslate, and two running loops
    /// advance m_PassedTime twice per frame. SEQUENCE animation starts only when SequenceInfos has
    /// at least as many entries as there are materials; extra entries are ignored.
    /// </summary>
    public void StartRender()
    {
        switch (this.RenderType)
        {
            case RenderType.SEQUENCE:
                if (this.SequenceInfos != null && this.SequenceInfos.Length >= this.mats.Length)
                {
                    for (int i = 0; i < this.mats.Length; i++)
                    {
                        var si = this.SequenceInfos[i];
                        var mat = mats[i];
                        this.StartCoroutine(RunSequence(mat, si));
                    }
                }

                break;
        }

        // Starts for every render type, because the Delay clock and the movement lambdas depend on
        // it.
        this.StartCoroutine(RunTranslate());
    }

    #region Run Coroutine Methods

    /// <summary>
    /// Steps the material's main texture through a sprite sheet while RenderType stays SEQUENCE,
    /// choosing the cell from Time.frameCount. Example: numX 4, numY 2 and frame 13 give cell
    /// (1,1), offset (0.25,0.5) and scale (0.25,0.5). With the vertical flag the cell is (2,1).
    /// </summary>
    IEnumerator RunSequence ( Material mat, SequenceFrameInfo si )
    {
        while ( RenderType == RenderType.SEQUENCE )
        {
            int cellX = 0;
            int cellY = 0;

            // numX and numY must both be positive, or the modulo and division throw. The
            // isvertical flag walks down each column before moving to the next one.
            if ( si.isvertical != 1 )
            {
                cellX = ( Time.frameCount % si.numX );
                cellY = ( Time.frameCount % ( si.numX * si.numY ) ) / si.numX;
            }
            else
            {
                cellY = ( Time.frameCount % si.numY );
                cellX = ( Time.frameCount % ( si.numX * si.numY ) ) / si.numY;
            }

            var cellWidth = 1.0f / si.numX;
            var cellHeight = 1.0f / si.numY;
            mat.SetTextureOffset ( PROPERTY_KEY, new Vector2 ( cellX * cellWidth, cellY * cellHeight ) );
            mat.SetTextureScale ( PROPERTY_KEY, new Vector2 ( cellWidth, cellHeight ) );

            // A nonzero duration spreads one full cycle over that many seconds: duration 2 over 8
            // cells waits 0.25 s per step. Zero advances every frame.
            if ( si.duration != 0 )
            {
                float interval = 
                    ( float ) si.duration / ( si.numX * si.numY );
                yield return new WaitForSeconds ( interval );
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Runs every frame while the object is active, driving the movement lambda and the Delay
    /// clock. Deactivating the GameObject stops the coroutine, so StartRender must run again after
    /// reactivation.
    /// </summary>
    IEnumerator RunTranslate ()
    {
        while ( gameObject.activeSelf )
        {
            m_OnTranslate?.Invoke ();
            m_PassedTime += Time.deltaTime;
            yield return null;
        }
    }


    #endregion

    #region Dispose Resources Methods

    /// <summary>
    /// Unloads each material's main texture unless its name is in texs or is one of the two named
    /// exceptions, so textures still in use stay loaded. texs must be non-null whenever a material
    /// has a texture, because Contains is called on it.
    /// </summary>
    public void DisposeRes(string[] texs)
    {
        if (mats != null)
        {
            for (int i = 0; i < mats.Length; i++)
            {
                if (mats[i].mainTexture != null
                    && !texs.Contains(mats[i].mainTexture.name)
                    && mats[i].mainTexture.name != "haidaoeye"
                    && mats[i].mainTexture.name != "dog_nose"
                )
                {
                    Resources.UnloadAsset(mats[i].mainTexture);
                }
            }
        }
    }
    #endregion

    #region Animation 
    /// <summary>
    /// The first call places the cloud at height 650. Each call then moves x right by 20 units per
    /// second and wraps it into -500 to 500, with z fixed at 5. Example: x 499.9 and a 0.02 s frame
    /// give 1000.3, then 0.3, then -499.7, so the cloud reappears on the left.
    /// </summary>
    public void FloatCloud()
    {
        if (!this.m_IsAnimReady)
        {
            this.transform.localPosition = new Vector3(0, 650, 0);
            this.m_IsAnimReady = true;
        }
        var x = this.transform.localPosition.x + 500f + Time.deltaTime * 20;
        var y = this.transform.localPosition.y;
        x = x % 1000 - 500;
        this.transform.localPosition = new Vector3(x, y, 5);
    }
    /// <summary>
    /// The first call after a Reset loads the WaterShot prefab and parents an instance with a fixed
    /// local pose; Reset later destroys it with the other children. Each call pins the position to
    /// Offset.x, Offset.y at z -15. The z angle is 340 minus the pitch of dir, plus a 10-degree
    /// sine wobble with a period of about 1.57 s.
    /// </summary>
    public void ShotingWater ( Vector3 dir )
    {
        if ( !this.m_IsAnimReady )
        {
            var prefab = Resources.Load<GameObject> ( C.GetPrefabPath ( "Particles/WaterShot" ) );
            var water = GameObject.Instantiate<GameObject> ( prefab );
            water.transform.SetParent ( this.transform );
            water.transform.localPosition = new Vector3 ( 81.35f, 32, 0 );
            water.transform.localScale = new Vector3 ( 0.2f, 0.333f, 1f );
            water.transform.localRotation = Quaternion.Euler ( new Vector3 ( 0, 0, 332 ) );

            this.m_IsAnimReady = true;
        }

        this.transform.localPosition = new Vector3 ( this.Offset.x, this.Offset.y, -15 );
        var offsetAngle = Mathf.Sin ( 4f * Time.fixedTime ) * 10;
        var newAngle = 340 - Quaternion.LookRotation ( dir ).eulerAngles.x + offsetAngle;
        this.transform.localRotation = Quaternion.Euler ( new Vector3 ( 0, 0, newAngle ) );
    }

    /// <summary>
    /// The first call puts the coconut at (-200,1000) and installs a lambda that drops it 800 units
    /// per second at z 5. Once y falls below -1500, about 3.1 s later at a steady frame rate, the
    /// lambda deactivates the object and removes itself.
    /// </summary>
    public void FallCoconut ()
    {
        if ( !this.m_IsAnimReady )
        {
            this.transform.localPosition = new Vector3 ( -200, 1000, 0 );
            this.m_IsAnimReady = true;

            this.m_OnTranslate = () =>
            {
                var x = this.transform.localPosition.x;
                var y = this.transform.localPosition.y - 800 * Time.deltaTime;

                this.transform.localPosition = new Vector3 ( x, y, 5 );

                if ( y < -1500 )
                {
                    this.gameObject.SetActive ( false );

                    y = 1000;

                    m_OnTranslate = null;
                }
            };
        }
    }

    public void DrinkCoconut ()
    {
        
    }
    #endregion

    /// <summary>
    /// Shader property whose texture offset and scale RunSequence sets on each material.
    /// </summary>
    static string PROPERTY_KEY = "_MainTex";
    static Dictionary<string, int> ik;

    /// <summary>
    /// Landmark indices used as PREMADEMESH vertices, in mesh vertex order.
    /// </summary>
    public int[] indicesInLandmark;

}
