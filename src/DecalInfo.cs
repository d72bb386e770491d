using System;
using UnityEngine;

/// <summary>
/// 贴图信息
/// </summary>
public class DecalInfo
{
    public int id;
    public int type;
    public string name;
    public string icon;

    public bool isLocked;   //是否上锁
    public SequenceFrameInfo sequence;   //动画信息
    /// <summary>
    /// Fraction of the screen width the image takes up.
    /// </summary>
    public double size_rate_w;  //图片占的屏幕比例（宽）
    public string alpha_color;  //颜色


    public TextField text_field;    //文字域

    /// <summary>
    /// Marked NonSerialized, so it is set in code rather than read from the sticker JSON.
    /// </summary>
    [NonSerialized]   //是否启用色度抠像
    public bool chroma_enable = false;



}
