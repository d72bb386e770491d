/*
 * Lays out one page of sticker icons as a grid of square cells. Its static counts also set how
 * PhotoEditSceneScript maps pages and items to DecalManager entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class StickerPageScript : UGUIBehaviour
{
    public static int StickerCount = 8;
    public static int MakeUpStickerCount = 48;
    public static int RowCount = 2;
    private GridLayoutGroup m_GridGroup;
    private GridLayoutGroup gridGroup
    {
        get
        {
            if (m_GridGroup == null)
            {
                m_GridGroup = GetComponent<GridLayoutGroup>();
            }
            return m_GridGroup;
        }
    }
    public Vector2 space
    {
        get
        {
            return gridGroup.spacing;
        }
    }

    public StickerIconScript[] Items;

    public Vector2 ReLayout()
    {
        float width = this.rectTransform.sizeDelta.x;
        // Evaluates as (width / StickerCount) * RowCount, a quarter of the width with the
        // defaults. A page 800 wide with spacing 10 gets 190x190 cells.
        float columnWidth = width / StickerCount * RowCount;
        var side = columnWidth  - space.x;
        var cell = new Vector2(side, side);
        gridGroup.cellSize = cell;
        return cell;
    }
}
