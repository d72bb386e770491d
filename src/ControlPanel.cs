/*
 * A selection frame that follows the selected decal, sizes itself around the decal's rotated
 * bounds and places five buttons at its corners and bottom centre, pulling each button back inside
 * the parent's area. Start measures that area, hooks the GlobalTouch rotate, zoom, move and tap-up
 * gestures to the selected decal, finds the Container and ButtonPanel children, registers the
 * static Instance and hides the frame. SelectOne switches selection: it calls the decals'
 * selection hooks, shows or hides the frame and sizes it. While the frame is shown, Update refits
 * it every frame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ControlPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,IDragHandler
{
    /// <summary>
    /// Frame sizes in panel units. Buttons are 128 wide. UpdateControlPanel keeps the frame's inner
    /// box at 175 or more per side. Decals can't be resized under 35. The value 32 is extra spacing
    /// used when pushing buttons off the edges.
    /// </summary>
    public static int buttonWidth = 128;
    public static int MinFrameThreshold = 175;
    public static int MinDecalThreshold = 35;
    public static int ButtonGap = 32;
    protected RectTransform rectTran;

    public bool isGlobalTouch = true;

    public RectTransform RectTran {
        get{
            if(rectTran == null)
            {
                rectTran = this.GetComponent<RectTransform>();
            }
            return rectTran;
        }
    }

    public float width
    {
        get
        {
            return RectTran.rect.width;
        }
        set
        {
            RectTran.sizeDelta = new Vector2(value, RectTran.rect.height);
        }
    }

    public float height
    {
        get
        {
            return RectTran.rect.height;
        }
        set
        {
            RectTran.sizeDelta = new Vector2(RectTran.rect.width , value );
        }
    }

    /// <summary>
    /// These edges measure half the rect size out from localPosition, so they treat it as the
    /// panel's centre; DetectCollide compares them with the move_ limits.
    /// </summary>
    public float xMin
    {
        get
        {
            return this.transform.localPosition.x - RectTran.rect.width * 0.5f;
        }
    }

    public float xMax
    {
        get
        {
            return this.transform.localPosition.x + RectTran.rect.width * 0.5f;
        }
    }

    public float yMin
    {
        get
        {
            return this.transform.localPosition.y - RectTran.rect.height * 0.5f;
        }
    }

    public float yMax
    {
        get
        {
            return this.transform.localPosition.y + RectTran.rect.height *  0.5f;
        }
    }
    public Rect moveArea;

    /// <summary>
    /// Half-extents of moveArea, set in Start. The movable region is centred on the parent's
    /// origin, so a 1080-wide parent gives -540 to 540.
    /// </summary>
    public float move_xMin;
    public float move_xMax;
    public float move_yMin;
    public float move_yMax;

    /// <summary>
    /// Height over width of the selected decal; SetSizeWithoutDecal reads it only while a decal is
    /// set.
    /// </summary>
    private float HWRatio {
        get {
            return editDecal.height / editDecal.width;
        }
    }

    private RectTransform Container;
    private RectTransform ButtonPanel;

  

    private BoxCollider myCollider;

    public Decal editDecal = null;

    public bool isDelete = false;

    /// <summary>
    /// Set in Start; Decal.OnPointerDown reaches the panel through it.
    /// </summary>
    public static ControlPanel Instance;

    /// <summary>
    /// A third of the screen width, taken in Start; it sizes the first frame and sets the zoom
    /// floor at fixedWidth/6.
    /// </summary>
    public static int fixedWidth;


    public bool myValue = false;

    private Vector3 offset;

    void Start()
    {
        isCanMove = false;
        isDelete = false;

        fixedWidth = (int)(Screen.width * 0.33f);  //固定大小为屏幕宽度 0.33
        RectTransform rectTrans = this.transform.parent as RectTransform;
        if(rectTrans)
        {
            moveArea = new Rect(0, 0, rectTrans.rect.width, rectTrans.rect.height);
        }
        else
        {
            moveArea = new Rect(0, 0, Screen.width, Screen.height);
        }
 
        move_xMin = -moveArea.width * 0.5f;
        move_xMax = moveArea.width * 0.5f;
        move_yMin = -moveArea.height * 0.5f;
        move_yMax = moveArea.height * 0.5f;

        RectTran.sizeDelta = new Vector2(fixedWidth, fixedWidth);

        if (isGlobalTouch)
        {
            // Rotating about Vector3.back by -angle is the same as turning by angle about the
            // world forward axis; the unbraced if guards only that call.
            GlobalTouch.OnRotate = (angle) =>
            {
                if(editDecal)

                editDecal.transform.Rotate(Vector3.back, -angle, Space.World);
            };


            GlobalTouch.OnZoom = (zoom) =>
            {
                if(editDecal)
                {
                   Vector2 now = new Vector2(editDecal.width,editDecal.height) * (1 + zoom);

            // zoom is a relative change: 0.1 grows the decal 10%. A step past the screen or under
            // fixedWidth/6 on either axis is dropped, not clamped.
            if(now.x > Screen.width || now.y > Screen.height || now.x < fixedWidth/6 || now.y < fixedWidth/6)
            {
                return;
            }
            this.SetDecalSize(now);
                }

            };
             // Reports true while a decal is selected or myValue is set.
             GlobalTouch.OnRaycastResult = () => {
                return editDecal !=null || myValue;
             };

            // The frame catches up on the next Update, which copies the decal's position.
            GlobalTouch.OnMove = (delta) =>
            {
                if(editDecal)
                {
                    editDecal.transform.localPosition += new Vector3(delta.x,delta.y);
                }
            };

            // A single tap up while something is selected clears the selection.
            GlobalTouch.OnSingleTouchUp = () =>
            {
                if(editDecal)
                {
                    this.SelectOne(null);
                }
            };
        }

        

        // Enumerable.First throws when no child has the name, so the prefab needs both a Container
        // and a ButtonPanel.
        Container = this.GetComponentsInChildren<RectTransform>().First<RectTransform>((t) => {
            return t.name == "Container";
        });
        ButtonPanel = this.GetComponentsInChildren<RectTransform>().First<RectTransform>((t) => {
            return t.name == "ButtonPanel";
        });

        Instance = this;
        myCollider = this.GetComponent<BoxCollider>();

        // Start hides the frame, so Update runs only after SelectOne has activated it.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// A point query at the screen position turned into world space. isCanMove ends true only if
    /// some hit is the selected decal's object; otherwise it is false, including when nothing is
    /// hit.
    /// </summary>
    public void CheckOnSticker(Vector3 pos)
    {
       RaycastHit2D[] raycastHit2Ds =  Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(pos), Vector2.zero);
        if (raycastHit2Ds != null && raycastHit2Ds.Length>0)
        {
            foreach(var hitInfo in raycastHit2Ds)
            {
                if(editDecal != null && hitInfo.transform.gameObject == editDecal.gameObject)
                {
                    Debug.Log("HitInfo Name  true :"+ hitInfo.transform.gameObject.name);
                    isCanMove =  true;
                    break;
                }
                else
                {
                    Debug.Log("HitInfo Name  false:" + hitInfo.transform.gameObject.name);
                     isCanMove =  false;
                }
               
            }
        }
        else
        {
            Debug.Log("No Collider");
            isCanMove =  false;
        }
    }

    static bool isEnable = true;

    /// <summary>
    /// While disabled, Update clears the selection every frame and SelectOne refuses any decal.
    /// </summary>
    public static void SetEnable(bool enable)
    {
        isEnable = enable;
    }

    void Update()
    {
        if (isEnable)
        {
            // The collider covers the frame minus one button width on each side, so a 303-wide
            // frame gets a 47-wide collider.
            myCollider.size = new Vector3(RectTran.rect.width - (2 * buttonWidth), RectTran.rect.height - (2 * buttonWidth), 1);
            UpdateControlPanel();
            
        }
        else
        {
            SelectOne(null);
        }
    }

    /// <summary>
    /// Rebuilds the frame from the decal's current rotation and size. The Container gets the exact
    /// rotated bounds. The outer frame and ButtonPanel get those bounds raised to at least 175 per
    /// side, plus one button width. With bounds of 100 by 300, rectSize becomes 175 by 300, the
    /// frame becomes 303 by 428, and the corner buttons sit at (±87.5, ±150).
    /// </summary>
    private void UpdateControlPanel()
    {
        this.transform.localPosition = editDecal.transform.localPosition;
        Rect rect = GetBoundsAfterRotate();

        Vector2 rectSize = new Vector2(rect.width, rect.height);
        Container.sizeDelta = new Vector2(rectSize.x, rectSize.y);

        if (rectSize.x <= MinFrameThreshold && rectSize.y <= MinFrameThreshold)
        {
            rectSize.x = MinFrameThreshold;
            rectSize.y = MinFrameThreshold;
        }
        else if (rectSize.x > MinFrameThreshold && rectSize.y < MinFrameThreshold)
        {
            rectSize.y = MinFrameThreshold;

        }
        else if (rectSize.x < MinFrameThreshold && rectSize.y > MinFrameThreshold)
        {
            rectSize.x = MinFrameThreshold;
        }

        Vector2 size = new Vector2(rectSize.x + buttonWidth, rectSize.y + buttonWidth);
        this.RectTran.sizeDelta = size;
        ButtonPanel.sizeDelta = size;



        // ButtonElement.Buttons holds top-left, top-right, bottom-right, bottom-left and
        // bottom-centre, in that order.
        ButtonElement tl = ButtonElement.Buttons[0];
        tl.transform.localPosition = 0.5f * new Vector2(-rectSize.x, rectSize.y);

        ButtonElement tr = ButtonElement.Buttons[1];
        tr.transform.localPosition = 0.5f * new Vector2(rectSize.x, rectSize.y);

        ButtonElement br = ButtonElement.Buttons[2];
        br.transform.localPosition = 0.5f * new Vector2(rectSize.x, -rectSize.y);

        ButtonElement bl = ButtonElement.Buttons[3];
        bl.transform.localPosition = 0.5f * new Vector2(-rectSize.x, -rectSize.y);

        ButtonElement bCenter = ButtonElement.Buttons[4];
        bCenter.transform.localPosition = 0.5f * new Vector2(0, -rectSize.y);

        //检查button的碰撞
        //0001拦截label的左下横坐标; 0010拦截label的右上横坐标; 0100拦截label的左下纵坐标; 1000拦截label的右上纵坐标; 
        tl.transform.localPosition = DetectButtonCollide(tl.transform.localPosition + RectTran.transform.localPosition, 6 ) - RectTran.transform.localPosition ;
        tr.transform.localPosition = DetectButtonCollide(tr.transform.localPosition + RectTran.transform.localPosition, 5) - RectTran.transform.localPosition;
        br.transform.localPosition = DetectButtonCollide(br.transform.localPosition + RectTran.transform.localPosition, 9) - RectTran.transform.localPosition;
        bl.transform.localPosition = DetectButtonCollide(bl.transform.localPosition + RectTran.transform.localPosition, 10) - RectTran.transform.localPosition; ;
        // The centre button is derived again from the clamped bottom corners, so it stays between
        // them.
        bCenter.transform.localPosition = 0.5f * (br.transform.localPosition + bl.transform.localPosition);
    }

    /// <summary>
    /// Clamps a position into the move area shrunk by a margin on each side. Each margin is 80,
    /// half of button plus gap, and grows by 160 when its mask bit is set: 1 for left, 2 for right,
    /// 4 for bottom, 8 for top. With mask 6 on a 1080 by 1920 area, x is kept within -460 to 300
    /// and y within -720 to 880.
    /// </summary>
    private Vector3 DetectButtonCollide(Vector3 pos, int collideMask)
    {
        
        Vector3 clamped = new Vector3(pos.x,pos.y,pos.z);

        int buttonRangeGap = ControlPanel.ButtonGap + ControlPanel.buttonWidth;
        float delta = 0.5f * buttonRangeGap;

        float xBuffer = delta + buttonRangeGap * (1 & collideMask);
        float RPxBuffer = delta + buttonRangeGap * ((2 & collideMask) >> 1);
        float yBuffer = delta + buttonRangeGap * ((4 & collideMask) >> 2);
        float TPyBuffer = delta + buttonRangeGap * ((8 & collideMask) >> 3);

        float xMin = move_xMin + xBuffer;
        float xMax = move_xMax - RPxBuffer;
        float yMin = move_yMin + yBuffer;
        float yMax = move_yMax - TPyBuffer;

        bool left = pos.x <= xMin;
        bool right = pos.x >= xMax;
        bool bot = pos.y <= yMin;
        bool top = pos.y >= yMax;
        

        // Left is tested before right, so if the limits cross, a position past both ends at xMax;
        // in the same way, top wins over bottom.
        if (left) {
            clamped.x = xMin;
        }
        if (right) {
            clamped.x = xMax;
        }
        if (bot) {
            clamped.y = yMin;
        }
        if (top) {
            clamped.y = yMax;
        }
        return clamped;
    }

    /// <summary>
    /// Flipping 180° about world up mirrors the decal left to right; the vertical button uses world
    /// right instead, which turns it upside down.
    /// </summary>
    public void OnClickHorizontal()
    {
        if (editDecal)
        {
            editDecal.Rotate(Vector3.up,180,Space.World);
        }
    }

    public void OnClickVertical()
    {
        if (editDecal)
        {
            editDecal.Rotate(Vector3.right, 180, Space.World);
        }
    }

    public void OnClickDelete()
    {
        DeleteDecal();
    }


    /// <summary>
    /// Destroy takes effect at the end of the frame, so SelectOne still sees the decal and calls
    /// its OnLostSelect before it goes.
    /// </summary>
    public void DeleteDecal()
    {
        if (editDecal)
        {
            isDelete = true;
            GameObject.Destroy(editDecal.gameObject);
            SelectOne(null);
        }
    }

    public void OnClickControlButton(ButtonElement button)
    {

    }

    /// <summary>
    /// Only text bubble decals respond: the text becomes a raycast target, and the input field gets
    /// selection focus and a synthetic pointer click.
    /// </summary>
    public void OnClickEnterText()
    {
        if (editDecal)
        {
            TextBubbleDecal bubbleDecal = editDecal as TextBubbleDecal;
            if (bubbleDecal)
            {
                
                bubbleDecal.InputScript.textComponent.raycastTarget = true;

                // Select the input field
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(bubbleDecal.InputScript.gameObject, null);
                bubbleDecal.InputScript.OnPointerClick(new PointerEventData(UnityEngine.EventSystems.EventSystem.current));

            }
        }
    }

    /// <summary>
    /// Frame sizing used at selection time. If the decal is at least as tall as wide and the rect
    /// is under 175 high, or the decal is wider than tall and the rect is under 175 wide, the inner
    /// box becomes 175 by 175. Otherwise the rect is used as is, so a tall decal with a 120 by 200
    /// rect keeps 120 by 200. The Container always gets the raw rect.
    /// </summary>
    public void SetSizeWithoutDecal(Rect newRect)
    {

        Vector2 rect = new Vector2(newRect.width, newRect.height);
        
        if (rect.y < MinFrameThreshold && HWRatio >= 1)
        {
            rect.x = MinFrameThreshold;
            rect.y = MinFrameThreshold;
          
        }
        else if(rect.x < MinFrameThreshold && HWRatio < 1)
        {
            rect.x = MinFrameThreshold;
            rect.y = MinFrameThreshold;
        }

        Vector2 size = new Vector2(rect.x + buttonWidth * 1, rect.y + buttonWidth * 1);
        this.RectTran.sizeDelta =size;
        ButtonPanel.sizeDelta = size;
        Container.sizeDelta = new Vector2(newRect.width,newRect.height);

    }

    /// <summary>
    /// Passes 35 as the floor, so a resize that would take either side under 35 is ignored.
    /// </summary>
    public void SetDecalSize(Vector2 newSize)
    {
        if(editDecal!=null)
        {
            editDecal.SetSize(newSize.x, newSize.y, MinDecalThreshold);
        }
    }

    public void SetDecalSize(float x, float y)
    {
        SetDecalSize(new Vector2(x,y));
    }

    /// <summary>
    /// Moves the panel to newPos. Then, for each edge of moveArea the panel now reaches, it undoes
    /// that axis of the move and pins the panel flush against the edge. With move_xMin at -540 and
    /// a 303-wide panel, a left hit sets x to -388.5. The pins always write localPosition, even
    /// when isLocal is false.
    /// </summary>
    public void DetectCollide(Vector3 newPos, bool isLocal)
    {
        Vector3 prePos;
        if (isLocal)
        {
            prePos = this.transform.localPosition;
            newPos.z = 0;
            offset.z = 0;
            offset = newPos - this.transform.localPosition;
            this.transform.localPosition = newPos;      //先移动到目标位置

        }
        else
        {
            prePos = this.transform.position;
            newPos.z = 0;
            offset.z = 0;
            offset = newPos - this.transform.position;
            this.transform.position = newPos;
        }

        // These flags are read once, after the move. If the panel is wider than the area, both
        // side flags fire, and the right pin, applied second, wins.
        bool left = xMin <= move_xMin;
        bool right = xMax >= move_xMax;
        bool bot = yMin <= move_yMin;
        bool top = yMax >= move_yMax;

        if (left)   // 如果与左边的边界碰撞了。
        {
            offset.x = 0;
            newPos = prePos + offset;
            if (isLocal)
            {
                this.transform.localPosition = newPos;


            }
            else
            {
                this.transform.position = newPos;
            }


            Vector3 pos = this.transform.localPosition;
            pos.x = move_xMin + RectTran.rect.width * 0.5f;
            this.transform.localPosition = pos;
            Log.d("L  " + offset);
        }
        if (right)  //如果与右边的边界碰撞了。
        {
            offset.x = 0;
            newPos = prePos + offset;
            if (isLocal)
            {
                this.transform.localPosition = newPos;


            }
            else
            {
                this.transform.position = newPos;
            }

            Vector3 pos = this.transform.localPosition;
            pos.x = move_xMax - RectTran.rect.width * 0.5f;
            this.transform.localPosition = pos;
            Log.d("R  " + offset);
        }

        if (bot)
        {
            offset.y = 0;

            // Keeps the x that a side pin above may have set.
            newPos = isLocal ? this.transform.localPosition : this.transform.position;
            newPos.y = prePos.y;
            if (isLocal)
            {
                this.transform.localPosition = newPos;


            }
            else
            {
                this.transform.position = newPos;
            }

            Vector3 pos = this.transform.localPosition;
            pos.y = move_yMin + RectTran.rect.height * 0.5f;
            this.transform.localPosition = pos;
            Log.d("B  " + offset);
        }
        if (top)
        {
            offset.y = 0;
            newPos = isLocal ? this.transform.localPosition : this.transform.position;
            newPos.y = prePos.y;
            if (isLocal)
            {
                this.transform.localPosition = newPos;


            }
            else
            {
                this.transform.position = newPos;
            }
                Vector3 pos = this.transform.localPosition;

            pos.y = move_yMax - RectTran.rect.height * 0.5f;
            this.transform.localPosition = pos;
            Log.d("T  " + offset);
        }
    }


    /// <summary>
    /// 计算贴纸旋转后的包围尺寸
    /// </summary>
    /// <returns></returns>
    public Rect GetBoundsAfterRotate()
    {
        // Without a decal, the panel's own rect is returned. Otherwise the decal's corners are
        // turned by its local rotation and the axis-aligned box around them is measured: 100 by 50
        // turned 90° gives 50 by 100, and at 45° about 106 by 106. Only the size carries meaning;
        // x and y are 0.
        if (!editDecal) return RectTran.rect;
        float width = editDecal.width;
        float height = editDecal.height;

        Vector3[] vertexs = new Vector3[4];
        vertexs[0] = new Vector3(-width * 0.5f, height * 0.5f);
        vertexs[1] = new Vector3(width * 0.5f, height * 0.5f);
        vertexs[2] = new Vector3(width * 0.5f, -height * 0.5f);
        vertexs[3] = new Vector3(-width * 0.5f, -height * 0.5f);

        Vector3[] vertexsAfterMatrixRotateZ = new Vector3[4];

        Quaternion zRotation = editDecal.transform.localRotation;
        Matrix4x4 matrix4X = Matrix4x4.TRS(Vector3.zero, zRotation, Vector3.one);

        for (int i = 0; i < vertexs.Length; i++)
        {
            vertexsAfterMatrixRotateZ[i] = matrix4X.MultiplyPoint(vertexs[i]);
        }

        // Starting minX at MaxValue and maxX at MinValue lets the first corner set both.
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        for (int i = 0; i < vertexsAfterMatrixRotateZ.Length; i++)
        {
            Vector3 vertexTmp = vertexsAfterMatrixRotateZ[i];

            if (vertexTmp.x >= maxX)

                maxX = vertexTmp.x;

            if (vertexTmp.x < minX)

                minX = vertexTmp.x;

            if (vertexTmp.y >= maxY)

                maxY = vertexTmp.y;

            if (vertexTmp.y < minY)

                minY = vertexTmp.y;
        }
        return new Rect(0, 0, maxX - minX, maxY - minY);
    }

    private void EncapsulateDecal(Rect newRect)
    {
        SetSizeWithoutDecal(newRect);
    }

    public bool IsSelectOne
    {
        get { return editDecal != null ; }
    }

    /// <summary>
    /// Always releases the current decal first, so reselecting the same decal runs its OnLostSelect
    /// and then its OnSelected. The bottom-centre button is shown only for decalInfo.type 5.
    /// </summary>
    public void SelectOne(Decal decal)
    {
        if (!isEnable) 
        {
            decal = null;
        }
        if (editDecal)
        {
            editDecal.OnLostSelect();
            editDecal = null;
        }
        if (decal)
        {
            decal.OnSelected();
            editDecal = decal;
            this.gameObject.SetActive(true);
            if (ButtonElement.Buttons != null && ButtonElement.Buttons[4] != null && decal.decalInfo != null)
            {
                ButtonElement.Buttons[4].gameObject.SetActive(decal.decalInfo.type == 5);
            }
            // Sizes the frame with SetSizeWithoutDecal's rule; from the next Update on,
            // UpdateControlPanel's rule applies.
            EncapsulateDecal(GetBoundsAfterRotate());
            this.transform.localPosition = decal.transform.localPosition;
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
         
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        
    }

    public void OnDrag(PointerEventData eventData)
    {
    }
    
    private Vector3 lastPos;
    public bool isCanMove  = false;
}
