/*
 * Loads the sticker list from a JSON text asset when the singleton is built, indexes it by id, and
 * turns an entry into a decal object under DecalRoot. The decal's texture comes from streaming
 * assets, and its size is taken from the screen width.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DecalManager : Singleton<DecalManager>
{
    private GameObject m_DecalItem;
    public Transform DecalRoot;
    public List<DecalInfo> DecalInfos = new List<DecalInfo> ();
    public Dictionary<int, DecalInfo> DecalInfoDic = new Dictionary<int, DecalInfo> ();

    private DecalManager ()
    {
        var configFile = Resources.Load<TextAsset> (C.STICKER_DATA_FILE);
        DecalInfos = JsonMapper.ToObject<List<DecalInfo>> (configFile.text);
        Resources.UnloadAsset (configFile);
        // ToDictionary throws on a repeated id, so the ids in the config must be unique.
        DecalInfoDic = DecalInfos.ToDictionary (t => t.id);
    }

    public GameObject DecalItemPrefab {
        get {
            if (m_DecalItem == null) {
                m_DecalItem = Resources.Load<GameObject> (C.GetPrefabPath ("UIElement/DecalItem"));
            }
            return m_DecalItem;
        }
    }

    /// <summary>
    /// 添加一个贴画装饰
    /// </summary>
    public Decal AddDecalByID (int decalId)
    {
        // An id that is not in the config throws KeyNotFoundException.
        DecalInfo info = DecalInfoDic [decalId];
        return AddDecal (info);
    }

    public Decal AddDecal (DecalInfo info)
    {
        Texture2D tex = TextureUtils.LoadFromStreamingPath (C.GetStickerPath (info.name));
        return CreateDecalGameObject (info, tex);
    }

    static Decal CreateDecalGameObject (DecalInfo info, Texture2D tex)
    {
        var prefab = DecalManager.Instance.DecalItemPrefab;
        var root = DecalManager.Instance.DecalRoot;
        Decal decal = info.type == 5 ? prefab.Add<TextBubbleDecal> (root) : info.type == 6 ? prefab.Add<AnimationDecal> (root) : prefab.Add<Decal> (root);
        // decalInfo is set before Initialize because the text bubble's Initialize reads its
        // text_field.
        decal.decalInfo = info;
        // Types outside 1 to 6 keep w and h at 0.
        float w = 0;
        float h = 0;
        switch (info.type) {
        case 1:
        case 2:
        case 3:
        case 4:
        case 5:
            // Width is a fraction of the screen, and height keeps the texture's aspect. On a
            // 1080-wide screen with size_rate_w 0.25, w is 270, and a 200 by 100 texture then
            // gives h 135.
            w = Screen.width * (float)info.size_rate_w;
            h = w * tex.height / tex.width;
            break;
        case 6:
            w = Screen.width * (float)info.size_rate_w;
            // Animated decals keep the aspect of one sequence cell rather than that of the whole
            // texture.
            h = w * info.sequence.cell_height / info.sequence.cell_width;
            break;
        }
        Log.d (w + "   " + h);
        decal.SetTexture (tex);
        decal.Initialize ();
        decal.SetSize (w, h);
        decal.name = decal.decalInfo.id.ToString () + DateTime.Now.Millisecond;
        return decal;
    }

}
